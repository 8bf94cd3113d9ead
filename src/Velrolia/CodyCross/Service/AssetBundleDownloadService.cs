/*
 * Keeps asset bundles in a disk cache under the persistent data folder. Each key has one
 * AssetBundleCache record in the local database, and bundles loaded in this session are held in a
 * static map keyed by file path. LoadAssetBundle is the entry point: a record is reused when its
 * version matches, its use was marked successful and its file exists, and it is then served from
 * the map or loaded from disk; otherwise it is purged and fetched again, through WWW for the key
 * "mundo1" and through UnityWebRequest for other keys. Init must run first, since it sets the
 * folder that every path is built from. Fetches run as coroutines on GameManager.Instance and
 * report back through callbacks, and a download only becomes reusable after SetBundleUsageSuccess
 * is called on its record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Service {

	public class AssetBundleDownloadService : BaseService {

		public static bool Verbose = false;

		/// <summary>
		/// Full cache folder path ending in a slash, so GUID file names are appended to it
		/// directly; it is set only by Init.
		/// </summary>
		private static string CACHE_LOCATION;
		private static string cachePath = "/cache/ab/";
		/// <summary>
		/// Reference point in ticks for stored timestamps; GetTimeSinceEpoch counts whole seconds
		/// from it and TouchCacheItem passes it to the record.
		/// </summary>
		private static long epoch = new DateTime(2001,1,1).Ticks;
		private static bool initialized = false;

		/// <summary>
		/// Bundles already loaded this session, keyed by full file path. The disk, JAR and web
		/// paths all check it before loading, because the existing comments note that the same
		/// file's bundle cannot be loaded twice; entries are removed only through
		/// UnloadCacheItemWithPath.
		/// </summary>
		private static Dictionary<string, AssetBundleCache> loadedABsByPath = new Dictionary<string, AssetBundleCache>();

		public AssetBundleDownloadService () {}

		/// <summary>
		/// Repeated calls do nothing once initialized. It creates the folder if it is missing, so
		/// later WriteAllBytes calls have a target.
		/// </summary>
		public static void Init() {
			if(!initialized) {
				CACHE_LOCATION = Application.persistentDataPath + cachePath;

				if(!Directory.Exists(CACHE_LOCATION)) {
					Directory.CreateDirectory(CACHE_LOCATION);
				}
				initialized = true;
			}
		}
		/// <summary>
		/// On success the callback gets the record with Bundle set and a null error. On failure it
		/// gets an error string, together with the record when a disk load fails and null when a
		/// download fails; progressCallback is used only by the web download.
		/// </summary>
		public static void LoadAssetBundle(string key, string url, int version, Action<AssetBundleCache,string> callback = null, Action<float> progressCallback = null) {
			//Check if we already have the AB
			AssetBundleCache diskCacheItem = GetCacheItem(key);
			if(diskCacheItem != null) {
				string assetBundlePath = diskCacheItem.Path;
				// All three conditions must hold before the file is reused. A fresh download has
				// CompletedSuccessfully unset until SetBundleUsageSuccess runs, so a bundle whose
				// use never completed is downloaded again on the next call.
				if(version == diskCacheItem.Version && diskCacheItem.CompletedSuccessfully && File.Exists(assetBundlePath)) {
					// The bundle is already loaded this session, so the callback is answered
					// synchronously from the map and the record is not touched.
					if(loadedABsByPath.ContainsKey(assetBundlePath)) {
						if(callback != null) {
							callback (loadedABsByPath [assetBundlePath], null);
						}
					} else {
						//We got it! So we fetch it right here from disk.
						FetchAssetBundleFromDisk(assetBundlePath, (AssetBundle assetBundle, string error) => {
							// A failed load deletes only the file and leaves the record. On the
							// next call File.Exists fails, so the record is purged by key and the
							// bundle is downloaded again.
							if(error != null) {
								//Ops. Something went wrong... We need to purge this bad boy.
								PurgeAssetBundleByPath(assetBundlePath);
							} else {
								diskCacheItem.Bundle = assetBundle;
								loadedABsByPath[assetBundlePath] = diskCacheItem;
							}
							// Runs on both outcomes, so the record's timestamp is updated and
							// saved even when the load failed.
							TouchCacheItem(diskCacheItem);
							//Callback with the asset bundle.
							if(callback != null) {
								callback(diskCacheItem, error);
							}
						});
					}
					return;
				} else {
					// Every case that fails the reuse test ends the same way: the record and its
					// file are removed, so the fetch below starts with no cache entry.
					if(version != diskCacheItem.Version) {
						PurgeAssetBundleByKey(key);	
					}
					else if(!diskCacheItem.CompletedSuccessfully) {
						PurgeAssetBundleByKey(key);	
					} else {
						PurgeAssetBundleByKey(key);
					}
				}
			}
			// If there is no URL and no usable cache, nothing is fetched: only a log line is
			// written and the callback is not called.
			if (url != null) {
				if (key.Equals ("mundo1")) {
					GameManager.Instance.StartCoroutine(FetchAssetBundleFromJAR(key, url, version, callback, progressCallback));
				} else {
					GameManager.Instance.StartCoroutine(FetchAssetBundleFromWeb(key, url, version, callback, progressCallback));		
				}
			} else {
				AnalyticsService.CrashlyticsLog ("[ABCACHE] " + key + " - Called LoadAssetBundle without AssetBundle in cache and with URL null.");
			}
		}

		/// <summary>
		/// Only drops the map entry, so a later load for this path reads the file again; the bundle
		/// object itself is not unloaded here.
		/// </summary>
		internal static void UnloadCacheItemWithPath(string path) {
			if(loadedABsByPath.ContainsKey(path)) {
				loadedABsByPath.Remove(path);
			}
		}

		/// <summary>
		/// Removes every record and every file in the cache folder, but leaves the in-memory map as
		/// it is. CACHE_LOCATION must already be set by Init.
		/// </summary>
		public static void ClearAll() {
			using (var session = new Session()) {
				session.DeleteAll<AssetBundleCache>();
			}

			string[] files = Directory.GetFiles(CACHE_LOCATION);

			foreach(string file in files) {
				File.Delete(file);
			}
		}

		#region PRIVATE METHODS

		/// <summary>
		/// Reads the record by key in a short-lived session; callers treat a null result as no
		/// cached entry.
		/// </summary>
		private static AssetBundleCache GetCacheItem(string key) {
			AssetBundleCache assetCacheItem;

			using (var session = new Session()) {
				var assetRepo = new AssetBundleRepository(session);
				assetCacheItem = assetRepo.FindById(key);
			}

			return assetCacheItem;
		}

		/// <summary>
		/// Deletes the file first and then the record by its Id; a key with no record does nothing.
		/// </summary>
		private static void PurgeAssetBundleByKey(string key) {
			AssetBundleCache assetCacheItem = GetCacheItem(key);

			if(assetCacheItem != null) {
				PurgeAssetBundleByPath(assetCacheItem.Path);

				using (var session = new Session()) {
					var assetRepo = new AssetBundleRepository(session);
					assetRepo.Delete(assetCacheItem.Id);
				}
			}
		}

		private static void PurgeAssetBundleByPath(string path) {
			if(File.Exists(path)) {
				File.Delete(path);
			}
		}


		/// <summary>
		/// Passes the current ticks and epoch to the record's Touch and saves the record in its own
		/// session.
		/// </summary>
		private static void TouchCacheItem(AssetBundleCache assetBundleCacheItem) {
			using (var session = new Session()) {
				assetBundleCacheItem.Touch(DateTime.Now.Ticks, epoch);
				session.Save(assetBundleCacheItem);
			}
		}

		private static void FetchAssetBundleFromDisk(string path, Action<AssetBundle, string> callback) {
			GameManager.Instance.StartCoroutine(FetchAssetBundleFromDiskCoroutine(path, callback));
		}

		/// <summary>
		/// Loads the file asynchronously; a null bundle is reported to the callback as an error
		/// string rather than thrown.
		/// </summary>
		private static IEnumerator FetchAssetBundleFromDiskCoroutine(string path, Action<AssetBundle, string> callback) {
			AssetBundleCreateRequest loadReq = AssetBundle.LoadFromFileAsync(path);
			yield return loadReq;
			AssetBundle bundle = loadReq.assetBundle;

			if(bundle == null) {
				callback(null, "Error loading asset bundle from disk.");
			} else {
				callback(bundle, null);
			}
		}

		/// <summary>
		/// Reads the bytes through WWW from filepath, then follows the same save, record and load
		/// steps as FetchAssetBundleFromWeb; progressCallback is not used here.
		/// </summary>
		private static IEnumerator FetchAssetBundleFromJAR(string key, string filepath, int version, Action<AssetBundleCache, string> callback, Action<float> progressCallback = null ) {
			
			WWW www = new WWW (filepath);

			yield return www;

			if (!String.IsNullOrEmpty(www.error)) {
				if(callback != null) {
					callback(null, www.error);		
				}
			} else {

				byte[] data = www.bytes;

				//Save it!
				string guid = Guid.NewGuid().ToString();
				// Each download gets a new GUID file name, so it never takes the file name of the
				// record being replaced.
				string path = guid + ".cody";
				File.WriteAllBytes(CACHE_LOCATION + path, data);

				//Save cache control!
				AssetBundleCache cache = GetCacheItem(key);

				if(cache == null) {
					// The new record stores the source, version, full file path, seconds since
					// epoch and byte length.
					cache = new AssetBundleCache(key, filepath, version, CACHE_LOCATION + path, GetTimeSinceEpoch(), data.Length);
				} else {
					// The old file is deleted before the record is pointed at the new path;
					// otherwise it would stay on disk with no record referring to it.
					PurgeAssetBundleByPath(cache.Path); //We need to purge before.
					cache.Update(filepath, version, CACHE_LOCATION + path, GetTimeSinceEpoch(), data.Length);
				}

				using (var session = new Session()) {
					session.Save(cache);		
				}

				if(callback != null) {
					//We can't return the AssetBundle of the same file :( It raise an error.
					//So the solution is to check if the key is already in memory
					//In that case, we can instead return that bundle :) 
					if(loadedABsByPath.ContainsKey(CACHE_LOCATION + path)) {
						cache = loadedABsByPath[CACHE_LOCATION + path];
					} else {
						//If the key is not loaded. We will load it and then register it into the loaded List.
						AssetBundle assetBundle = AssetBundle.LoadFromMemory(data);
						cache.Bundle = assetBundle;
						loadedABsByPath.Add(CACHE_LOCATION + path, cache);
					}
					callback(cache, null);	
				}	
			}
		}

		/// <summary>
		/// When progressCallback is given, downloadProgress (0 to 1) is reported at each frame end
		/// while the request runs, and once more after it completes.
		/// </summary>
		private static IEnumerator FetchAssetBundleFromWeb(string key, string url, int version, Action<AssetBundleCache, string> callback, Action<float> progressCallback = null ) {

			UnityWebRequest www = UnityWebRequest.Get(url);

			if(progressCallback != null) {
				www.downloadHandler = new DownloadHandlerBuffer();
				var request = www.SendWebRequest();
				while(!request.isDone) {
					progressCallback(www.downloadProgress);
					yield return new WaitForEndOfFrame();
				}
				progressCallback(www.downloadProgress);
				yield return new WaitForEndOfFrame();
			} else {
				yield return www.SendWebRequest();
			}

			// Only a network-level failure counts as an error here; a response with an HTTP error
			// status still goes on to the content-type check below.
			if(www.isNetworkError) {
				if(callback != null) {
					callback(null, www.error);		
				}
			} else {

				byte[] data = www.downloadHandler.data;

				// For the key "mundo1", a status of 200 or 0 is enough. Otherwise Content-Type
				// must start with one of the three listed types; for example, a text/html error
				// page is rejected, logged and reported as an error.
				if ((www.responseCode == 200 && key.Equals("mundo1")) || 
					(www.responseCode == 0 && key.Equals("mundo1")) || 
					www.GetResponseHeader("Content-Type").StartsWith("application/codycross") || 
					www.GetResponseHeader ("Content-Type").StartsWith ("application/octet-stream") || 
					www.GetResponseHeader ("Content-Type").StartsWith ("binary/octet-stream")) {
					//Save it!
					string guid = Guid.NewGuid().ToString();
					string path = guid + ".cody";
					File.WriteAllBytes(CACHE_LOCATION + path, data);

					//Save cache control!
					AssetBundleCache cache = GetCacheItem(key);

					if(cache == null) {
						cache = new AssetBundleCache(key, url, version, CACHE_LOCATION + path, GetTimeSinceEpoch(), data.Length);
					} else {
						PurgeAssetBundleByPath(cache.Path); //We need to purge before.
						cache.Update(url, version, CACHE_LOCATION + path, GetTimeSinceEpoch(), data.Length);
					}

					using (var session = new Session()) {
						session.Save(cache);		
					}

					if(callback != null) {
						//We can't return the AssetBundle of the same file :( It raise an error.
						//So the solution is to check if the key is already in memory
						//In that case, we can instead return that bundle :) 
						if(loadedABsByPath.ContainsKey(CACHE_LOCATION + path)) {
							cache = loadedABsByPath[CACHE_LOCATION + path];
						} else {
							//If the key is not loaded. We will load it and then register it into the loaded List.
							AssetBundle assetBundle = AssetBundle.LoadFromMemory(data);
							cache.Bundle = assetBundle;
							loadedABsByPath.Add(CACHE_LOCATION + path, cache);
						}
						callback(cache, null);	
					}	
				} else {
					string log = "[ABCACHE] " + (key != null ? key : "NULL KEY") + " - ImageCache.FetchImage request ERROR. MimeType incorrect. Type: " + 
						(www != null ? www.GetResponseHeader("Content-Type") : "WWW NULL") + " KEY: " + (key != null ? key : "NULL KEY") + " URL: " + (url != null ? url : "NULL URL");
					AnalyticsService.CrashlyticsLog(log);

					if(callback != null) {
						callback(null, "Not expected content type. Type: " + www.GetResponseHeader("Content-Type"));
					}
				}
			}
		}

		/// <summary>
		/// Whole seconds from epoch to the local time now; for example, one day after epoch gives
		/// 864000000000 ticks / 10000000 = 86400.
		/// </summary>
		private static int GetTimeSinceEpoch() {
			return (int)((DateTime.Now.Ticks - epoch)/TimeSpan.TicksPerSecond);
		}

		internal static void Save(AssetBundleCache item) {
			using (var session = new Session()) {
				session.Save(item);		
			}
		}

		/// <summary>
		/// Sets the flag that LoadAssetBundle requires before it will reuse this record's file.
		/// </summary>
		internal static void SetBundleUsageSuccess(AssetBundleCache cache) {
			cache.CompletedSuccessfully = true;
			Save(cache);
		}

		/// <summary>
		/// Sets Failed and the failing file name and saves the record; LoadAssetBundle itself
		/// checks only CompletedSuccessfully.
		/// </summary>
		internal static void SetBundleUsageFailure(AssetBundleCache cache, string failedFileName) {
			cache.Failed = true;
			cache.FailedFileName = failedFileName;
			Save(cache);
		}
		#endregion
	}
}
