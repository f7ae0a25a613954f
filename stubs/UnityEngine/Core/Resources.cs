// Stand-in for the Unity engine's runtime: assets (Resources folder, TextAsset, asset bundles, WWW downloads; no network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	// Files come from UNITY_RESOURCES, else the first Assets/Resources found up from the current or the assembly's
	// directory, by path without extension: images as Texture2D, other files as TextAsset. Asked for another kind,
	// a blank object of that kind named after the path stands in for it (a GameObject outside the scene for a prefab).
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(Object));
		public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type), isDone = true };
		public static void UnloadAsset(Object assetToUnload) { foreach (var pair in new List<KeyValuePair<string, Object>>(loaded)) if (ReferenceEquals(pair.Value, assetToUnload)) loaded.Remove(pair.Key); }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

		internal static void Forget() => loaded.Clear();

		static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out Object asset) && asset) return asset;
			string file = FindFile(path);
			string ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
			bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
			if (file != null && image && type.IsAssignableFrom(typeof(Texture2D))) {
				var texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(file));
				asset = texture;
			}
			else if (file != null && type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset { bytes = File.ReadAllBytes(file) };
			else if (type == typeof(GameObject)) asset = new GameObject(path, true);
			else if (type != typeof(TextAsset) && type != typeof(Object) && !type.IsAbstract) asset = (Object)Object.New(type);
			else return null;
			asset.name = Path.GetFileName(path);
			return loaded[key] = asset;
		}

		static string FindFile(string path)
		{
			string root = Root();
			if (root == null) return null;
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			if (File.Exists(full)) return full;
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta")) return f;
			return null;
		}

		static string Root()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent) {
					string r = Path.Combine(d.FullName, "Assets", "Resources");
					if (Directory.Exists(r)) return r;
				}
			return null;
		}
	}

	// Bundles only come from downloads, which never succeed here.
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name, Type type) => null;
		public T LoadAsset<T>(string name) where T : Object => null;
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool IsVersionCached(string url, int version) => false;
	}

	// Reads file:// URLs; anything else fails, as without a network.
	public class WWW : IDisposable
	{
		public WWW(string url)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				try { bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
				catch (Exception e) { error = e.Message; }
			else error = "Cannot resolve destination host";
		}

		public byte[] bytes { get; } = new byte[0];
		public string error { get; }
		public AssetBundle assetBundle => null;

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public void LoadImageIntoTexture(Texture2D tex) { if (error == null) tex.LoadImage(bytes); }
		public void Dispose() { }
	}
}
