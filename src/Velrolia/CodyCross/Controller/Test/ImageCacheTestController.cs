/*
 * Tests the image download service's memory and disk caches by hand for three fixed avatar keys.
 * Start initialises the service and turns on verbose output before any button is used. Each row
 * loads one image into its Image, drops that key's copy from memory or from disk, or just clears
 * the displayed sprite. A bottom row clears or cleans the cache as a whole. Combining these lets
 * either cache level be emptied on its own before the next load.
 */
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Test
{
    public class ImageCacheTestController : MonoBehaviour
    {
        public Image img1;
        public Image img2;
        public Image img3;

        private string URL1 = "http://images.example/avatars/avatar1.jpg";
        private string URL2 = "http://images.example/avatars/avatar2.jpg";
        private string URL3 = "http://images.example/avatars/avatar3.jpg";

        // Use this for initialization
        void Start()
        {
            ImageDownloadService.Init();
            ImageDownloadService.Verbose = true;
        }

        void OnGUI()
        {
            // Full buttons are 80 high; each pair of remove buttons is 40 high, so the two stack
            // into one 80-pixel cell.
            int buttonWidth = 180;
            int buttonHeight = 80;
            int buttonHeightSmall = 40;

            //line button 
            int defaultOffsetHeight = 100;
            int buttonOffsetHeight = 40;

            int initialWidth = 50;
            int initialHeight = 100;

            //img 1
            int imgWidth1 = initialWidth + buttonWidth;
            // Columns start at x 50, 230 and 410: each begins one button width (180) after the
            // previous, with no gap between them.
            int imgWidth2 = imgWidth1 + buttonWidth;

            //line 1
            int imgHeight1 = initialHeight;
            // Rows start at y 100, 200 and 300, and the cache row at 400; rows are 100 apart and
            // buttons 80 high, leaving a 20-pixel gap.
            int imgHeight2 = imgHeight1 + defaultOffsetHeight;
            int imgHeight3 = imgHeight2 + defaultOffsetHeight;

            if (GUI.Button(new Rect(initialWidth, imgHeight1, buttonWidth, buttonHeight), "Get img 1"))
            {
                // The key names the cache entry and the URL is where the image is fetched from;
                // the callback assigns the sprite it receives and ignores the message.
                ImageDownloadService.LoadImage(
                    "avatar1",
                    URL1,
                    (sprite, msg) =>
                    {
                        img1.sprite = sprite;
                    }
                );
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight1, buttonWidth, buttonHeightSmall), "Remove from memory"))
            {
                // Invalidates only the in-memory entry for this key; this handler does not touch
                // img1.sprite, which only DEL clears.
                ImageDownloadService.InvalidateMemoryItem("avatar1");
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight1 + buttonOffsetHeight, buttonWidth, buttonHeightSmall), "Remove from disk"))
            {
                ImageDownloadService.InvalidateDiskItem("avatar1");
            }
            if (GUI.Button(new Rect(imgWidth2, imgHeight1, buttonWidth, buttonHeight), "DEL img 1"))
            {
                // Clears only the UI reference; this handler touches neither cache.
                img1.sprite = null;
            }

            //line 2
            if (GUI.Button(new Rect(initialWidth, imgHeight2, buttonWidth, buttonHeight), "Get img 2"))
            {
                // Rows two and three repeat row one with their own key, URL and Image.
                ImageDownloadService.LoadImage(
                    "avatar2",
                    URL2,
                    (sprite, msg) =>
                    {
                        img2.sprite = sprite;
                    }
                );
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight2, buttonWidth, buttonHeightSmall), "Remove from memory"))
            {
                ImageDownloadService.InvalidateMemoryItem("avatar2");
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight2 + buttonOffsetHeight, buttonWidth, buttonHeightSmall), "Remove from disk"))
            {
                ImageDownloadService.InvalidateDiskItem("avatar2");
            }
            if (GUI.Button(new Rect(imgWidth2, imgHeight2, buttonWidth, buttonHeight), "DEL img 2"))
            {
                img2.sprite = null;
            }

            //line 3
            if (GUI.Button(new Rect(initialWidth, imgHeight3, buttonWidth, buttonHeight), "Get img 3"))
            {
                ImageDownloadService.LoadImage(
                    "avatar3",
                    URL3,
                    (sprite, msg) =>
                    {
                        img3.sprite = sprite;
                    }
                );
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight3, buttonWidth, buttonHeightSmall), "Remove from memory"))
            {
                ImageDownloadService.InvalidateMemoryItem("avatar3");
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight3 + buttonOffsetHeight, buttonWidth, buttonHeightSmall), "Remove from disk"))
            {
                ImageDownloadService.InvalidateDiskItem("avatar3");
            }
            if (GUI.Button(new Rect(imgWidth2, imgHeight3, buttonWidth, buttonHeight), "DEL img 3"))
            {
                img3.sprite = null;
            }

            //cache buttons
            if (GUI.Button(new Rect(initialWidth, imgHeight3 + defaultOffsetHeight, buttonWidth, buttonHeight), "Clear all caches"))
            {
                // ClearAll and Clean take no key, unlike the per-row buttons.
                ImageDownloadService.ClearAll();
            }
            if (GUI.Button(new Rect(imgWidth1, imgHeight3 + defaultOffsetHeight, buttonWidth, buttonHeight), "Clean old"))
            {
                ImageDownloadService.Clean();
            }
        }
    }
}
