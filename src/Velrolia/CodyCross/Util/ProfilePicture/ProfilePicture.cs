using System;
using UnityEngine;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Util.ProfilePicture
{
    public static class ProfilePicture
    {
        /// <summary>
        /// The Facebook profile picture of a player, cached by ImageDownloadService under
        /// "fb" + id; when it is not cached yet, its URL is asked from the Facebook graph first.
        /// </summary>
        public static void ImageFor(string fbUserId, Action<Sprite, string> callback)
        {
            string key = "fb" + fbUserId;
            if (ImageDownloadService.KeyInCache(key))
            {
                ImageDownloadService.LoadImage(key, null, callback);
            }
            else
            {
                FacebookService.GetUserPicture(fbUserId, pictureUri => ImageDownloadService.LoadImage(key, pictureUri.ToString(), callback));
            }
        }
    }
}
