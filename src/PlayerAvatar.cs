/*
 * Shows a player's profile picture in a sprite renderer, taken from a local file cache or
 * requested from Facebook. Init with an id and size builds a cache path for that id and size. It
 * loads the cached file when one exists, and downloads again if that file is older than the
 * configured expiry; with no cache file it goes straight to download. Init with a sprite shows
 * that sprite directly, and Clear switches back to the default avatar. The init flag gates the
 * callbacks, so a picture that arrives after Clear is not shown.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class PlayerAvatar : MonoBehaviour
{

    [Header("Linked Objects")]
    public SpriteRenderer picRenderer;

    [Header("Sprites")]
    public Sprite defaultAvatar;

    private bool init;
    private string _facebookId;
    private string _cachePath;
    private int _picWidth;
    private int _picHeight;

    protected virtual void Awake() { }

    public string facebookId
    {
        get { return _facebookId; }
    }

    public virtual void Init(string facebookId, int width, int height)
    {
        // Calling Init again with the same id and size does nothing, so repeated refreshes don't
        // reload the picture.
        if (_facebookId == facebookId && _picWidth == width && _picHeight == height) return;
        init = true;

        _facebookId = facebookId;
        _picWidth = width;
        _picHeight = height;
        // Example: id 123 at 100 by 100 maps to the cache folder plus "123_100x100", so each size
        // is cached separately.
        _cachePath = Ixtefen.FileUtils.GetFullPath(miraTo.Config.profilePictureCachePath)
            + facebookId + "_" + _picWidth + "x" + _picHeight;

        // name here is the GameObject's name, not the Facebook id.
        if (name != null && IsCacheExists(_cachePath))
        {
           LoadFromCache(facebookId, _cachePath, OnCacheLoadCompleted, OnCacheLoadFailed);
        }
        else DownloadFromFacebook(facebookId, _cachePath, _picWidth, _picHeight);
    }

    public void Init(Sprite avatarSprite)
    {
        init = true;
        _facebookId = null;
        SetProfilePicture(avatarSprite);
    }

    public virtual void Clear()
    {
        if (!init) return;
        init = false;

        _facebookId = null;
        if (defaultAvatar != null)
        {
            SetProfilePicture(defaultAvatar);
        }
    }

    protected virtual void OnDownloadCompleted(Sprite sprite, string filename)
    {
        if (init) SetProfilePicture(sprite);
    }

    protected virtual void OnDownloadFailed(string filename, string error) { }

    // ################################################################################
    // Facebook.
    // ################################################################################
    private void DownloadFromFacebook(string facebookId, string cachePath, int width, int height)
    {
        string url = GetInitialPictureURL(
            facebookID: facebookId,
            width: width,
            height: height
        );

        if (url != null) DownloadProfilePic(url, OnDownloadCompleted, OnDownloadFailed, facebookId, cachePath);
    }

    private string GetInitialPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
    {
        // Example: id 123 with width and height 50 gives
        // "/123/picture?g&width=50&height=50&redirect=false".
        string url = string.Format("/{0}/picture", facebookID);
        string args = width.HasValue ? "&width=" + width.ToString() : string.Empty;
        args += height.HasValue ? "&height=" + height.ToString() : string.Empty;
        args += (type != null) ? "&type=" + type : string.Empty;
        args += "&redirect=false";
        // redirect=false is always appended, so args is never empty and the query is always added.
        if (args != string.Empty) url += "?g" + args;
        return url;
    }

    private delegate void ImageDownloadCompleted(Sprite sprite, string filename);

    private delegate void ImageDownloadFailed(string filename, string error);

    private void DownloadProfilePic(string url, ImageDownloadCompleted onSuccess, ImageDownloadFailed onError, string name, string cachePath)
    {
    }

    private string DeserializePictureURLString(string response)
    {
        return string.Empty;
    }

    private string DeserializePictureURLObject(object pictureObj)
    {
        // Expects an object whose "data" entry is itself a dictionary and returns its "url" entry,
        // or null if that entry is absent; a missing "data" key throws.
        Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
        object url = null;
        if (picture.TryGetValue("url", out url)) return (string)url;
        return null;
    }

    private IEnumerator _DownloadImage(string url, ImageDownloadCompleted onSuccess, ImageDownloadFailed onError, string name, string cachePath)
    {
        WWW www = new WWW(url);
        yield return www;

        // A supplied name wins; otherwise the text after the last slash is used, e.g.
        // ".../pic.jpg" gives "pic.jpg".
        string filename = string.IsNullOrEmpty(name) ? GetFilename(url) : name;
        if (string.IsNullOrEmpty(www.error))
        {
            // LoadImageIntoTexture resizes the 1x1 placeholder texture to the downloaded image's
            // size.
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
            image.name = "From web";

            // A failed cache write reports onError but still calls onSuccess, so the picture is
            // shown even though it was not cached.
            try { File.WriteAllBytes(cachePath, www.bytes); }
            catch (System.Exception e) { onError(filename, e.Message); }
            onSuccess(image, filename);
        }
        else onError(filename, www.error);
    }

    private static string GetFilename(string url)
    {
        return url.Substring(url.LastIndexOf("/") + 1);
    }

    private void LoadFromCache(string name, string cachePath, ImageDownloadCompleted onSuccess, ImageDownloadFailed onError)
    {
        byte[] data = null;

        // Any read error becomes null here and is reported as "Cache Load Error", which leads to a
        // fresh download.
        try { data = File.ReadAllBytes(cachePath); }
        catch (Exception) { data = null; }

        if (data != null)
        {
            var texture = new Texture2D(1, 1);
            texture.LoadImage(data);
            Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
            image.name = "From cache";
            onSuccess(image, name);
        }
        else onError(name, "Cache Load Error");
    }

    protected virtual void OnCacheLoadCompleted(Sprite sprite, string filename)
    {
        // The cached picture is shown right away, even if it is stale.
        if (init) SetProfilePicture(sprite);

        // Re-download picture from facebook if the cache is expired (or incomplete).
        if (!IsCacheNew(_cachePath)) DownloadFromFacebook(_facebookId, _cachePath, _picWidth, _picHeight);
    }

    protected virtual void OnCacheLoadFailed(string filename, string error)
    {
        DownloadFromFacebook(_facebookId, _cachePath, _picWidth, _picHeight);
    }

    private static bool IsCacheExists(string cachePath)
    {
        return cachePath != null && File.Exists(cachePath);
    }

    private static bool IsCacheNew(string cachePath)
    {
        if (cachePath == null || !File.Exists(cachePath)) return false;
        // Age counts from the file's creation time; e.g. with a 7-day expiry, a file created 8
        // days ago is treated as stale.
        return (DateTime.Now - File.GetCreationTime(cachePath)).TotalDays <= miraTo.Config.profilePictureExpireDays;
    }

    protected virtual void SetProfilePicture(Sprite sprite)
    {
        picRenderer.sprite = sprite;
    }
}
