/*
 * Tracks one downloaded asset bundle as a LiteDB record keyed by Id, alongside runtime-only state
 * that is not persisted. The constructor with arguments, and Update, put the record into a
 * not-yet-completed state whose access time equals its creation time. Touch later advances the
 * access time. Unload and LoadAsset work on the in-memory Bundle together with
 * AssetBundleDownloadService.
 */
using System;

using UnityEngine;

using Velrolia.CodyCross.Service;
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
	public class AssetBundleCache
	{
		public AssetBundleCache()
		{
			Url = string.Empty;
			Version = -1;
			Id = string.Empty;
			Path = string.Empty;
			DateCreated = 0;
			DateAccessed = 0;
			Size = 0;
			Bundle = null;
			CompletedSuccessfully = false;
			FailedFileName = null;
		}

		public AssetBundleCache(string id, string url, int version, string path, int dateCreated, int size)
		{
			Url = url;
			Version = version;
			Id = id;
			Path = path;
			DateCreated = dateCreated;
			// Access time starts equal to creation time until Touch is called.
			DateAccessed = dateCreated;
			Size = size;
			Bundle = null;
			CompletedSuccessfully = false;
			FailedFileName = null;
		}

		[BsonId]
		public string Id { get; set; }
		public int Version { get; set; }
		public int DateCreated { get; set; }
		public int DateAccessed { get; set; }
		public string Url { get; set; }
		public string Path { get; set; }
		public int Size { get; set; }
		public bool CompletedSuccessfully { get; set; }

		/// <summary>
		/// Bundle, FailedFileName and Failed are marked BsonIgnore, so LiteDB neither stores nor
		/// restores them.
		/// </summary>
		[BsonIgnore]
		public AssetBundle Bundle;
		[BsonIgnore]
		public string FailedFileName { get; set; }
		[BsonIgnore]
		public bool Failed { get; set; }

		/// <summary>
		/// Resets the record for a fresh download and stores the new version.
		/// </summary>
		internal void Update(string url, int version, string path, int dateCreated, int size)
		{
			Url = url;
			Version = version;
			Path = path;
			DateCreated = dateCreated;
			DateAccessed = dateCreated;
			Size = size;
			Bundle = null;
			CompletedSuccessfully = false;
			FailedFileName = null;
		}

		internal void Touch(long dateAccessed, long epoch)
		{
			// Converts the tick difference from epoch into whole seconds, truncated to int; for
			// example, 50,000,000 ticks past epoch becomes 5.
			DateAccessed = (int)((dateAccessed - epoch) / TimeSpan.TicksPerSecond);
		}

		internal void Unload(bool unloadAll = false)
		{
			if(Bundle != null)
			{
				// The service entry for Path is released before the Unity bundle is unloaded, and
				// the null check makes a repeated call do nothing.
				AssetBundleDownloadService.UnloadCacheItemWithPath(Path);
				Bundle.Unload(unloadAll);
				Bundle = null;
			}
		}

		/// <summary>
		/// Bundle must already be loaded, since it is used without a null check; an asset name the
		/// bundle lacks returns null and is reported to the service.
		/// </summary>
		internal T LoadAsset<T>(string assetName) where T : UnityEngine.Object
		{
			T asset = null;
			if(Bundle.Contains(assetName))
			{
				asset = Bundle.LoadAsset<T>(assetName);
			}
			else
			{
				AssetBundleDownloadService.SetBundleUsageFailure(this, assetName);
			}

			return asset;
		}
	}
}
