// Stand-in for UnityEngine's rendering types (Camera, Renderer, MeshRenderer, SpriteRenderer, Material, Shader,
// Texture, Texture2D, Sprite, Font, ParticleSystem, Screen, LayerMask, ...): nothing is drawn; they keep the state
// the game sets. Texture2D keeps its pixels in memory and really encodes/decodes 8-bit PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		public static int NameToLayer(string name) { return name == null ? -1 : Array.IndexOf(builtIn, name); }
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		// Orthographic mapping as NGUI's UI camera (size 1): the screen's height spans 2 world units around the camera.
		float UnitsPerPixel { get { return 2f / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1)); }
	}

	public class Renderer : Behaviour
	{
		Material mat;
		public int sortingOrder;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Material material
		{
			get
			{
				if (mat == null) mat = new Material();
				return mat;
			}
			set { mat = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
		}
		public void SetColor(string property, Color c) { colors[property] = c; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color32[w * h];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c;
		}

		public void Apply() { }

		// PNG, 8-bit RGBA, rows stored top first (Unity's pixel rows start at the bottom).
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 p = pixels[y * width + x];
					raw.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, width);
			BigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads 8-bit, non-interlaced RGB/RGBA PNG; returns false (texture unchanged) for anything else.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			int w = 0, h = 0, channels = 0;
			var idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= data.Length;)
			{
				int len = ReadBigEndian(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR")
				{
					w = ReadBigEndian(data, pos + 8);
					h = ReadBigEndian(data, pos + 12);
					if (data[pos + 16] != 8 || data[pos + 20] != 0) return false;
					channels = data[pos + 17] == 6 ? 4 : data[pos + 17] == 2 ? 3 : 0;
					if (channels == 0) return false;
				}
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				pos += 12 + len;
			}
			if (w <= 0 || h <= 0) return false;
			var raw = new MemoryStream();
			idat.Position = 0;
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] b = raw.ToArray();
			int stride = w * channels;
			if (b.Length < h * (stride + 1)) return false;
			var prev = new byte[stride];
			var cur = new byte[stride];
			Resize(w, h);
			for (int row = 0; row < h; row++)
			{
				int f = b[row * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int v = b[row * (stride + 1) + 1 + i];
					int left = i >= channels ? cur[i - channels] : 0, up = prev[i], ul = i >= channels ? prev[i - channels] : 0;
					if (f == 1) v += left;
					else if (f == 2) v += up;
					else if (f == 3) v += (left + up) / 2;
					else if (f == 4)
					{
						int pa = Math.Abs(up - ul), pb = Math.Abs(left - ul), pc = Math.Abs(left + up - 2 * ul);
						v += pa <= pb && pa <= pc ? left : pb <= pc ? up : ul;
					}
					cur[i] = (byte)v;
				}
				for (int x = 0; x < w; x++)
					pixels[(h - 1 - row) * w + x] = new Color32(cur[x * channels], cur[x * channels + 1], cur[x * channels + 2], channels == 4 ? cur[x * channels + 3] : (byte)255);
				var t = prev; prev = cur; cur = t;
			}
			return true;
		}

		static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static int ReadBigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		static void Chunk(Stream s, string type, byte[] body)
		{
			var head = new byte[8];
			BigEndian(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + body.Length; i++)
			{
				crc ^= i < 8 ? head[i] : body[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
	}

	public class Font : Object { }
}
