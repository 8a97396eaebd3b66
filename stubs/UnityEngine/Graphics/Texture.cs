// Stand-in for Unity's textures, Sprite, Graphics and Gizmos (UnityEngine): textures keep their size and
// pixels in memory (EncodeToPNG writes a real PNG of them); nothing is drawn, so Blit and Gizmos do nothing
// and ReadPixels reads the blank (black) screen.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		readonly Color[] m_Pixels;

		/// <summary>
		/// mipChain is ignored here, so no mip levels are made and the pixel array holds width ×
		/// height colours. Unity's Texture2D builds a full mip chain when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			base.width = width; base.height = height; format = textureFormat;
			m_Pixels = new Color[width * height];
		}

		public override int width { get { return base.width; } set { throw new InvalidOperationException("Texture2D width is read-only."); } }
		public override int height { get { return base.height; } set { throw new InvalidOperationException("Texture2D height is read-only."); } }
		public TextureFormat format { get; }

		/// <summary>Row 0 is the bottom row, as in Unity.</summary>
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
			Array.Copy(colors, m_Pixels, colors.Length);
		}
		/// <summary>
		/// Empty in this stub, since there is no GPU copy to upload to. In Unity, Apply sends the
		/// changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }

		/// <summary>Nothing is drawn here, so the screen reads as opaque black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px >= 0 && px < width && py >= 0 && py < height) m_Pixels[py * width + px] = Color.black;
				}
		}

		/// <summary>A PNG of the pixels (RGB for RGB24, RGBA otherwise), top row first as PNG wants.</summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * channels];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color32 c = m_Pixels[y * width + x];
						int i = 1 + x * channels;
						row[i] = c.r; row[i + 1] = c.g; row[i + 2] = c.b;
						if (alpha) row[i + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
			header[8] = 8; header[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public sealed class Texture3D : Texture
	{
		readonly Color[] m_Pixels;

		/// <summary>
		/// textureFormat and mipChain are both ignored, so this Texture3D has no format property
		/// and no mip levels. Unity's Texture3D keeps its format and builds mips when asked.
		/// </summary>
		public Texture3D(int width, int height, int depth, TextureFormat textureFormat, bool mipChain)
		{
			base.width = width; base.height = height; this.depth = depth;
			m_Pixels = new Color[width * height * depth];
		}

		public override int width { get { return base.width; } set { throw new InvalidOperationException("Texture3D width is read-only."); } }
		public override int height { get { return base.height; } set { throw new InvalidOperationException("Texture3D height is read-only."); } }
		public int depth { get; }

		/// <summary>Index x + y * width + z * width * height.</summary>
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
			Array.Copy(colors, m_Pixels, colors.Length);
		}
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width; this.height = height; this.depth = depth;
			this.format = format == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32 : format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		bool m_Created;
		/// <summary>True between Create (or GetTemporary) and Release.</summary>
		public bool IsCreated() { return m_Created; }
		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }

		/// <summary>A new texture each time; nothing is pooled since nothing is drawn.</summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			var rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
			rt.Create();
			return rt;
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		/// <summary>pivot is given as a fraction of rect, as in Unity, and read back in pixels.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn: no pixels move.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}
}
