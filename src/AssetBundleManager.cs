/*
 * Caches downloaded AssetBundles in a static map keyed by the url followed by the version, so
 * repeated requests reuse the loaded bundle. DownloadAssetBundle passes the work to
 * DownloadManager and stores the result in its success callback. GetAssetBundle then returns the
 * stored bundle, and Unload releases it and removes the key.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AssetBundleManager
{
	public delegate void DownloadAssetBundleSuccessAction(string url, int version);
	public delegate void DownloadAssetBundleFailAction(string url, int version);

	private class AssetBundleRef
	{
		public AssetBundle assetBundle;
		public int version = 0;
		public string url;
		
		public AssetBundleRef(string strUrlIn, int intVersionIn) {
			url = strUrlIn;
			version = intVersionIn;
		}
	}
	
	private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs;
	
	static AssetBundleManager ()
	{
		dictAssetBundleRefs = new Dictionary<string, AssetBundleRef> ();
	}
		
	public static bool IsAssetBundleCached (string url, int version)
	{
		return Caching.IsVersionCached(url, version);
	}
	
	public static AssetBundle GetAssetBundle(string url, int version)
	{
		// Url followed by the version digits, e.g. "a/b" with version 3 gives "a/b3";
		// GetAssetBundle returns null for a pair that was never stored.
		string keyName = url + version.ToString ();
		
		AssetBundleRef abRef;
		if (dictAssetBundleRefs.TryGetValue (keyName, out abRef))
			return abRef.assetBundle;
		
		return null;
	}
		
	public static void DownloadAssetBundle (string url, int version, 
		DownloadAssetBundleSuccessAction onSuccess, DownloadAssetBundleFailAction onFail)
	{
		string keyName = url + version.ToString ();
		// A key that is already loaded calls onSuccess at once. Two calls before the first
		// finishes both download, and the later one keeps the bundle stored first.
		if (!dictAssetBundleRefs.ContainsKey (keyName)) 
		{
			DownloadManager.Instance.DownloadAssetBundle(url, version, 
				(onSuccessUrl, onSuccessVersion, asssetBundle)=>{
					AssetBundleRef abRef = new AssetBundleRef(onSuccessUrl, onSuccessVersion);
					abRef.assetBundle = asssetBundle;
					
					AssetBundleRef existingRef;
					if (!dictAssetBundleRefs.TryGetValue(keyName, out existingRef))
						dictAssetBundleRefs.Add(keyName, abRef);
					else if (asssetBundle != null && existingRef.assetBundle != asssetBundle)
						asssetBundle.Unload(false);
						
					// onSuccess receives the requested url and version, not the ones the download
					// reported.
					onSuccess(url, version);
				}, 
				(onFailUrl, onFailVersion)=>{
					onFail(url, version);
				});			
		}	
		else
		{
			onSuccess(url, version);
		}
	}
	
	public static void Unload (string url, int version, bool allObjects = true)
	{
		string keyName = url + version.ToString ();
		
		AssetBundleRef abRef;
		if (dictAssetBundleRefs.TryGetValue (keyName, out abRef))
		{
			// With allObjects true, objects already loaded from the bundle are destroyed as well;
			// with false they stay alive.
			abRef.assetBundle.Unload(allObjects);
			abRef.assetBundle = null;

			dictAssetBundleRefs.Remove(keyName);
		}
	}
}
