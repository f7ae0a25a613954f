/*
 * Fetches URLs with Unity's WWW inside coroutines and reports the outcome through caller-supplied
 * callbacks. File and image downloads are written to disk and report the file-name part of the
 * target path. Asset bundles go through Unity's versioned cache and are handed back in memory with
 * their URL and version. Each public method only starts its coroutine and returns at once, so
 * results arrive on a later frame. A completed download calls one of the two callbacks directly,
 * so both must be non-null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Ixtefen;

public class DownloadManager : MonoBehaviour
{

    // Delegates
    public delegate void DownloadFileAction(string filename);

    public delegate void DownloadAssetBundleSuccessAction(string url, int version, AssetBundle assetBundle);
    public delegate void DownloadAssetBundleFailAction(string url, int version);
	
	/// <summary>
	/// Set by the first instance to run Awake; Instance returns null until then, and a later
	/// instance leaves it pointing at the first.
	/// </summary>
	private static DownloadManager _instance;

    // constructors
    public DownloadManager()
    {

    }

    public static DownloadManager Instance
    {
        get
        {
            return _instance;
        }
    }

    // lifecycle hooks
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
      
    }

    public void DownloadFile(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        StartCoroutine(_DownloadFile(url, downloadPath, OnSuccess, OnFail));
    }

    private System.Collections.IEnumerator _DownloadFile(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        // Only the last path segment reaches the callbacks: "Cache/News/a.png" reports "a.png".
        string filename = Path.GetFileName(downloadPath);
		WWW www = new WWW(url);
		yield return www;

		// The && chain short-circuits, so the disk write runs only when the request had no error
		// and returned bytes; a write that fails sends the same OnFail as a network error.
		if (string.IsNullOrEmpty(www.error) && 
            www.bytes != null && 
            WriteAllBytes(downloadPath, www.bytes)
            )
		{
            OnSuccess(filename);
		}
        else
        {
            OnFail(filename);
        }
    }

    public void DownloadImage(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        StartCoroutine(_DownloadImage(url, downloadPath, OnSuccess, OnFail));
    }

    private System.Collections.IEnumerator _DownloadImage(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        string filename = Path.GetFileName(downloadPath);
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error) && www.bytes != null)
        {
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);

            try
            {
                // Unlike DownloadFile, this writes to downloadPath as given, without
                // FileUtils.GetFullPath and without creating missing folders, so a missing folder
                // makes the write throw and report OnFail.
                System.IO.File.WriteAllBytes(downloadPath, www.bytes);
            }
            catch(System.Exception e)
            {
                OnFail(filename);
                // Ends the coroutine so OnSuccess below does not also run after a failed write.
                yield break;
            }
            OnSuccess(filename);
        }
        else
        {
            OnFail(filename);
        }
    }


    public void DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction OnSuccess, DownloadAssetBundleFailAction OnFail)
    {
        StartCoroutine(_DownloadAssetBundle(url, version, OnSuccess, OnFail));
    }

	private System.Collections.IEnumerator _DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction OnSuccess, DownloadAssetBundleFailAction OnFail)
	{

        // Polls once per frame until Unity's cache can be used, since LoadFromCacheOrDownload
        // depends on it.
        while(!Caching.ready)
        {
            yield return null;
        }

		using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
		{
			yield return www;
			if (www.error == null)
			{
                OnSuccess(url, version, www.assetBundle);
			}
			else
			{
                OnFail(url, version);
			}
		}

	}


    /// <summary>
    /// Returns false when writing the file throws; exceptions from creating the folder still
    /// propagate out of the coroutine and no callback runs.
    /// </summary>
    private bool WriteAllBytes(string path, byte[] bytes)
    {
        string directoryName = Path.GetDirectoryName(path);
        if(!string.IsNullOrEmpty(directoryName))
        {
            string fullDirectoryName = FileUtils.GetFullPath(directoryName);
            if(!Directory.Exists(fullDirectoryName))
            {
                Directory.CreateDirectory(fullDirectoryName);
            }
            
        }
        

        try
        {
            System.IO.File.WriteAllBytes(FileUtils.GetFullPath(path), bytes);
        }
        catch (System.Exception ex)
        {
            return false;
        }

        return true;
    }
}
