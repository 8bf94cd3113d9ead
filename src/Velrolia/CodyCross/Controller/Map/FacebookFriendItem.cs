/*
 * Fills a friend list entry: SetName writes the Name child's text, SetImage shows the Image child
 * with the sprite at its own aspect ratio, and both reset local scale to one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Map {
    public class FacebookFriendItem : MonoBehaviour {
        Image userImage;

        public void SetName (string friendName) {
            RectTransform rectTrans = GetComponent<RectTransform>();

            Text name = rectTrans.Find("Name").GetComponent<Text>();
            name.text = friendName;
            transform.localScale = Vector3.one;
        }

        public void SetImage(Sprite image) {
            userImage = GetComponent<RectTransform>().Find("Image").GetComponent<Image>();
            userImage.sprite = image;
            userImage.preserveAspect = true;
            userImage.gameObject.SetActive(true);
            transform.localScale = Vector3.one;
        }
    }
}
