// Stand-in for the Unity engine's textures and immediate-mode drawing as plain data holders: nothing is drawn, pixels stay blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		readonly TextureFormat _format;
		readonly bool _mipChain;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; _format = format; _mipChain = mipChain; }

		public int mipmapCount { get { int n = 1; if (_mipChain) for (int s = Math.Max(width, height); s > 1; s >>= 1) n++; return n; } }

		// Nothing is rendered, so there are no pixels to read back or upload.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply(bool updateMipmaps = true) { }

		// Takes the size of PNG or JPEG data (the pixels stay blank); false when the data is neither.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71) { width = BigEndian(data, 16); height = BigEndian(data, 20); return true; }
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 8 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
			{
				int marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = data[i + 5] << 8 | data[i + 6];
					width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
			}
			return false;
		}

		// A valid PNG of the (blank, all-zero) pixels.
		public byte[] EncodeToPNG()
		{
			int bpp = _format == TextureFormat.RGB24 ? 3 : 4;
			var raw = new byte[(width * bpp + 1) * height];
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			PutBigEndian(header, 0, width); PutBigEndian(header, 4, height); header[8] = 8; header[9] = (byte)(bpp == 3 ? 2 : 6);
			Chunk(png, "IHDR", header);
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x01);
			using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			var adler = new byte[4];
			PutBigEndian(adler, 0, (int)(b << 16 | a));
			z.Write(adler, 0, 4);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[data.Length + 4];
			Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
			data.CopyTo(body, 4);
			var word = new byte[4];
			PutBigEndian(word, 0, data.Length);
			s.Write(word, 0, 4);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in body) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
			PutBigEndian(word, 0, (int)~crc);
			s.Write(word, 0, 4);
		}

		static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
		static void PutBigEndian(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// Only a stored value here; in Unity, setting it also makes that texture the current
		/// render target, the one ReadPixels reads from.
		/// </summary>
		public static RenderTexture active { get; set; }

		/// <summary>
		/// depth is ignored; in Unity it sets the bits of the texture's depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		/// <summary>
		/// Always a new texture here, where Unity may hand back a released temporary of matching
		/// size from its pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
		/// <summary>
		/// ReleaseTemporary and Release free nothing here, whereas Unity returns the temporary to
		/// its pool and Release frees the texture's hardware resources.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
		public void Release() { }
	}

	// Immediate-mode drawing: nothing is drawn.
	public static class GL
	{
		public const int TRIANGLES = 4;

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadIdentity() { }
		public static void LoadOrtho() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}
}
