/*
 * Loads remote images as Unity sprites through two cache levels: a small in-memory list of sprite
 * slots, and a disk folder of image files whose metadata lives in ImageDiskCache records.
 * LoadImage tries memory first, then a disk record that is valid, unexpired and backed by an
 * existing file, and otherwise starts FetchImage as a coroutine on GameManager. Concurrent loads
 * for the same key share one download. currentRequests maps each in-flight key to its waiting
 * callbacks, which CallRememberedCallbacksForKey runs and removes when the fetch ends. Init must
 * be called first, because it sets the cache folder and creates memoryCache and currentRequests;
 * it also purges very old disk entries through Clean.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using UnityEngine;
using UnityEngine.Networking;

namespace Velrolia.CodyCross.Service
{
    public class ImageDownloadService : BaseService
    {
        /// <summary>
        /// One memory slot. Setting valid to false lets FindUsableMemoryItem reuse the slot before
        /// it evicts the oldest one by dateAccessed.
        /// </summary>
        [Serializable]
        public class ImageCacheMemoryItem
        {
            [SerializeField]
            public bool valid;
            [SerializeField]
            public long dateAccessed;
            [SerializeField]
            public string id;
            [SerializeField]
            public Sprite sprite;

            public ImageCacheMemoryItem()
            {

            }

            public ImageCacheMemoryItem(string id, Sprite sprite, long dateAccessed, bool valid = true)
            {
                this.valid = valid;
                this.dateAccessed = dateAccessed;
                this.id = id;
                this.sprite = sprite;
            }

            public void Set(string id, Sprite sprite, long dateAccessed, bool valid = true)
            {
                this.valid = valid;
                this.dateAccessed = dateAccessed;
                this.id = id;
                this.sprite = sprite;
            }
        }

        [SerializeField]
        public static List<ImageCacheMemoryItem> memoryCache;
        /// <summary>
        /// Cache folder under persistentDataPath, set by Init. Disk record paths are file names
        /// relative to it.
        /// </summary>
        private static string CACHE_LOCATION;
        private static string cachePath = "/cache/images/";
        /// <summary>
        /// Number of slots memoryCache grows to before FindUsableMemoryItem starts reusing them.
        /// </summary>
        private static int MEM_CACHE_SIZE = 16;
        /// <summary>
        /// Reference point for GetTimeSinceEpoch, and also passed to Touch and
        /// GetVeryOldCacheItems.
        /// </summary>
        private static long epoch = new DateTime(2001, 1, 1).Ticks;
        /// <summary>
        /// Makes only the first Init call create the caches and folder and run Clean.
        /// </summary>
        private static bool initialized = false;

        public static bool Verbose;

        public static void Init()
        {
            if (!initialized)
            {
                CACHE_LOCATION = Application.persistentDataPath + cachePath;
                memoryCache = new List<ImageCacheMemoryItem>();
                currentRequests = new Dictionary<string, List<Action<Sprite, string>>>();

                if (!Directory.Exists(CACHE_LOCATION))
                {
                    Directory.CreateDirectory(CACHE_LOCATION);
                }

                initialized = true;
                Clean();
            }
        }

        /// <summary>
        /// In-flight keys with their waiting callbacks. An entry is added only by a fetch that has
        /// a non-null callback, and every fetch outcome removes it.
        /// </summary>
        private static Dictionary<string, List<Action<Sprite, string>>> currentRequests;

        public static void LoadImage(string key, string url, Action<Sprite, string> callback)
        {
            // We can never load an image with a 'null' key, so it's a crash!
            if (key == null)
            {
                AnalyticsService.CrashlyticsCrash("LoadImage called with a 'null' key!", "url: " + (url == null ? "null" : url));
                if (callback != null)
                    callback(null, "Key is null!");
                return;
            }

            // A memory hit returns at once without touching the disk record or the slot's
            // dateAccessed.
            ImageCacheMemoryItem memoryItem = memoryCache.Find(x => x.id.Equals(key));

            if (memoryItem != null && memoryItem.valid == true)
            {
                if (callback != null)
                    callback(memoryItem.sprite, null);
                return;
            }

            ImageDiskCache diskCacheItem = GetDiskCacheItem(key);

            if (diskCacheItem != null)
            {
                // A disk record is used when it is valid, DateAccessed + Lifetime is later than
                // now in seconds since the epoch, and its file exists. For example, a record
                // accessed at 1000 with lifetime 600 is used until 1600.
                if (diskCacheItem.Valid && (diskCacheItem.DateAccessed + diskCacheItem.Lifetime) > GetTimeSinceEpoch() &&
                    File.Exists(CACHE_LOCATION + diskCacheItem.Path))
                {
                    var tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    byte[] bytes = File.ReadAllBytes(CACHE_LOCATION + diskCacheItem.Path);
                    tex.LoadImage(bytes);

                    Sprite spr = MakeSprite(tex);

                    // The decoded sprite takes a memory slot and the disk record is touched, so
                    // later lookups hit memory first.
                    ImageCacheMemoryItem memItem = FindUsableMemoryItem();
                    memItem.Set(key, spr, DateTime.Now.Ticks);

                    TouchDiskCacheItem(diskCacheItem);

                    if (callback != null)
                        callback(spr, null);
                    return;
                }
                else
                {
                    // An invalid, expired or file-less record is saved as invalid, and the method
                    // then falls through to the download path.
                    diskCacheItem.Valid = false;

                    using (var session = new Session())
                    {
                        session.Save(diskCacheItem);
                    }
                }
            }

            if (currentRequests.ContainsKey(key))
            {
                // On calling many images from the same url at the same time, store the callback and delegate to be called as soon as possible.
                RememberCallbackIfNotNull(key, callback);
            }
            else if (url != null)
            {
                // FetchImage registers the callback itself, so calls that arrive while it runs
                // take the queuing branch above.
                GameManager.Instance.StartCoroutine(FetchImage(key, url, callback));
            }
            else
            {
                // With no cached copy and no url the call only logs, and the callback is never
                // invoked.
                AnalyticsService.CrashlyticsLog("[MEMCACHE] " + key + " - Called LoadImage without image in cache and with URL null.");
            }
        }

        /// <summary>
        /// A null callback adds nothing. A fetch started without a callback leaves no entry, so
        /// concurrent calls for that key each start their own download.
        /// </summary>
        static void RememberCallbackIfNotNull(string key, Action<Sprite, string> callback)
        {
            if (callback != null && key != null)
            {
                if (currentRequests.ContainsKey(key))
                {
                    currentRequests[key].Add(callback);
                }
                else
                {
                    currentRequests.Add(key, new List<Action<Sprite, string>> { callback });
                }
            }
        }

        /// <summary>
        /// Removes the key and then runs every queued callback once, so a later LoadImage for the
        /// same key starts a new download.
        /// </summary>
        static void CallRememberedCallbacksForKey(string key, Sprite sprite = null, string error = null)
        {
            if (key != null)
            {
                if (currentRequests.ContainsKey(key))
                {
                    // The callbacks are copied first because ForgetCallbacksForKey clears the
                    // stored list itself.
                    var actions = new List<Action<Sprite, string>>(currentRequests[key]);
                    ForgetCallbacksForKey(key);
                    foreach (Action<Sprite, string> action in actions)
                    {
                        action(sprite, error);
                    }
                }
            }
        }

        static void ForgetCallbacksForKey(string key)
        {
            if (key != null)
            {
                if (currentRequests.ContainsKey(key))
                {
                    currentRequests[key].Clear(); // Forget all callbacks!
                    currentRequests.Remove(key); // Forget the key!
                }
            }
        }

        /// <summary>
        /// Runs the same tests as LoadImage without loading anything, except that the disk branch
        /// does not check whether the file exists. An expired record is also saved as invalid here.
        /// </summary>
        public static bool KeyInCache(string key)
        {
            ImageCacheMemoryItem memoryItem = memoryCache.Find(x => x.id.Equals(key));

            if (memoryItem != null && memoryItem.valid == true)
            {
                return true;
            }

            ImageDiskCache diskCacheItem = GetDiskCacheItem(key);

            if (diskCacheItem != null)
            {
                if (diskCacheItem.Valid && (diskCacheItem.DateAccessed + diskCacheItem.Lifetime) > GetTimeSinceEpoch())
                {
                    return true;
                }
                else
                {
                    diskCacheItem.Valid = false;

                    using (var session = new Session())
                    {
                        session.Save(diskCacheItem);
                    }

                    return false;
                }
            }

            return false;
        }

        static Sprite MakeSprite(Texture2D tex)
        {
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2));
        }

        /// <summary>
        /// Below 16 slots a new one is appended. At 16 the first invalid slot is reused. If none is
        /// invalid, the list is sorted by dateAccessed and the oldest slot, at index 0, is
        /// overwritten, which also reorders memoryCache.
        /// </summary>
        static ImageCacheMemoryItem FindUsableMemoryItem()
        {
            ImageCacheMemoryItem el;
            if (memoryCache.Count < MEM_CACHE_SIZE)
            {
                el = new ImageCacheMemoryItem();
                memoryCache.Add(el);
            }
            else
            {
                el = memoryCache.Find(x => x.valid.Equals(false));
                if (el == null)
                {
                    memoryCache.Sort((x, y) => x.dateAccessed.CompareTo(y.dateAccessed));
                    el = memoryCache[0];
                }
            }
            return el;
        }

        public static bool InvalidateMemoryItem(string key)
        {
            ImageCacheMemoryItem el = memoryCache.Find(x => x.id.Equals(key));

            if (el == null)
            {
                return false;
            }

            el.valid = false;
            return true;
        }

        /// <summary>
        /// Returns whether a record for the key existed. The record is marked through its own
        /// Invalidate method and saved.
        /// </summary>
        public static bool InvalidateDiskItem(string key)
        {
            ImageDiskCache el;

            using (var session = new Session())
            {
                var _itemRepository = new ImageDiskRepository(session);
                el = _itemRepository.FindById(key);

                if (el != null)
                {
                    el.Invalidate();
                    session.Save(el);
                }
            }

            return el != null;
        }

        /// <summary>
        /// Empties memory, deletes every disk record, then deletes every file in the cache folder.
        /// CACHE_LOCATION must already be set by Init.
        /// </summary>
        public static void ClearAll()
        {
            memoryCache.Clear();

            using (var session = new Session())
            {
                session.DeleteAll<ImageDiskCache>();
            }

            var infos = Directory.GetFiles(CACHE_LOCATION);

            foreach (var file in infos)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Uses the list read before deletion to remove the files once the records are gone.
        /// </summary>
        public static void Clean()
        {
            List<ImageDiskCache> items;

            using (var session = new Session())
            {
                var _itemRepository = new ImageDiskRepository(session);
                items = _itemRepository.GetVeryOldCacheItems(epoch);
                foreach (ImageDiskCache d in items)
                {
                    _itemRepository.Delete(d.Id);
                }
            }

            foreach (ImageDiskCache d in items)
            {
                File.Delete(CACHE_LOCATION + d.Path);
            }
        }

        static ImageDiskCache GetDiskCacheItem(string key)
        {
            ImageDiskCache el;

            using (var session = new Session())
            {
                var _itemRepository = new ImageDiskRepository(session);
                el = _itemRepository.FindById(key);
            }

            return el;
        }

        static void TouchDiskCacheItem(ImageDiskCache diskCacheItem)
        {
            using (var session = new Session())
            {
                diskCacheItem.Touch(DateTime.Now.Ticks, epoch);
                session.Save(diskCacheItem);
            }
        }

        /// <summary>
        /// The callback is registered before the request starts, so every LoadImage for this key
        /// during the download queues onto it.
        /// </summary>
        static IEnumerator FetchImage(string key, string url, Action<Sprite, string> callback)
        {
            RememberCallbackIfNotNull(key, callback);

            UnityWebRequest www = UnityWebRequest.Get(url);
            // Lets make sure that our requests give their age properly.
            www.SetRequestHeader("Cache-Control", "no-transform, public, max-age=300, s-maxage=900");

            yield return www.SendWebRequest();

            // Only transport failures land here. An HTTP error response falls through to the
            // Content-Type test and is reported as not an image unless its type starts with
            // image/.
            if (www.isNetworkError)
            {
                CallRememberedCallbacksForKey(key, null, www.error);
            }
            else if (www.GetResponseHeader("Content-Type") != null && www.GetResponseHeader("Content-Type").StartsWith("image/"))
            {
                byte[] bytes = www.downloadHandler.data;

                // Each download gets a fresh GUID file name, so it never overwrites the file an
                // existing record points to; that older file is deleted explicitly below.
                var identifier = Guid.NewGuid().ToString();
                var path = identifier + ".png";

                // These yields spread the file write, decoding and database work over successive
                // frames.
                yield return null;

                File.WriteAllBytes(CACHE_LOCATION + path, bytes);

                yield return null;

                var tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);
                Sprite sprite = MakeSprite(tex);

                var memoryItem = FindUsableMemoryItem();
                memoryItem.Set(key, sprite, GetTimeSinceEpoch());

                yield return null;

                ImageDiskCache item = GetDiskCacheItem(key);

                if (item == null)
                {
                    item = new ImageDiskCache(key, url, path, GetTimeSinceEpoch(), bytes.Length, true);
                }
                else
                {
                    // A refetch of a known key deletes the previous file and points the existing
                    // record at the new one.
                    File.Delete(CACHE_LOCATION + item.Path);
                    item.Update(url, path, GetTimeSinceEpoch(), bytes.Length);
                }

                yield return null;

                using (var session = new Session())
                {
                    session.Save(item);
                }

                // Callbacks run only after the sprite is in memory and the record is saved.
                CallRememberedCallbacksForKey(key, sprite);
            }
            else
            {
                CallRememberedCallbacksForKey(key, null, "Not of type image. Type: " + www.GetResponseHeader("Content-Type"));
            }
        }

        /// <summary>
        /// Whole seconds since the epoch field. For example, 90 seconds after it the tick
        /// difference is 900,000,000, and dividing by 10,000,000 ticks per second gives 90. Disk
        /// record times and expiry checks use this unit.
        /// </summary>
        static int GetTimeSinceEpoch()
        {
            return (int)((DateTime.Now.Ticks - epoch) / TimeSpan.TicksPerSecond);
        }
    }
}
