using System;
using UnityEngine;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Util.UI.Image
{
    /// <summary>
    /// An Image whose sprite comes from ImageDownloadService: from its cache under key, or else
    /// downloaded from url.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class LazyCacheImage : MonoBehaviour
    {
        /// <summary>
        /// onError gets the download's error; onLoaded, if given, the sprite once it is shown. With
        /// hideUntilLoaded the Image draws nothing until then.
        /// </summary>
        public void Prepare(string key, string url, Action<string> onError, Action<Sprite> onLoaded, bool hideUntilLoaded, bool preserveAspect, bool setNativeSize = false)
        {
            UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
            image.preserveAspect = preserveAspect;
            if (hideUntilLoaded)
            {
                image.enabled = false;
            }

            ImageDownloadService.LoadImage(key, url, (sprite, error) =>
            {
                // The download may end after this object was destroyed.
                if (this == null)
                {
                    return;
                }

                if (sprite == null)
                {
                    onError(error);
                    return;
                }

                image.sprite = sprite;
                image.enabled = true;
                if (setNativeSize)
                {
                    image.SetNativeSize();
                }
                if (onLoaded != null)
                {
                    onLoaded(sprite);
                }
            });
        }
    }
}
