// Stands in for the engine's rendering types: textures, sprites, materials, shaders, renderers and cameras
// hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;
		public byte[] data;
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap)
		{
		}

		/// <summary>
		/// Unity decodes the image into pixels and resizes the texture, but here the bytes are only
		/// kept and the size is read from the header. The pixels stay unset, so GetPixel gives
		/// clear afterwards.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			this.data = data;
			return ReadSize(data);
		}

		/// <summary>
		/// This returns the bytes last given to LoadImage, or an empty array, rather than an
		/// encoding of the pixels. Unity encodes the texture's current content.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			return data ?? new byte[0];
		}

		/// <summary>
		/// Empty here; in Unity it uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Coordinates outside the texture give clear here, whereas Unity clamps or repeats them
		/// according to the wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			if (pixels == null || x < 0 || y < 0 || x >= width || y >= height)
				return Color.clear;
			return pixels[y * width + x];
		}

		/// <summary>
		/// This takes the nearest pixel, whereas Unity blends the pixels around the point.
		/// </summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (width <= 0 || height <= 0)
				return Color.clear;
			return GetPixel(Mathf.Clamp((int)(u * width), 0, width - 1), Mathf.Clamp((int)(v * height), 0, height - 1));
		}

		public Color[] GetPixels()
		{
			return pixels != null ? (Color[])pixels.Clone() : new Color[width * height];
		}

		public Color[] GetPixels(int miplevel)
		{
			return GetPixels();
		}

		public void SetPixels(Color[] colors)
		{
			pixels = (Color[])colors.Clone();
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			SetPixels(colors);
		}

		// Reads the size from a PNG or JPEG header; other data leaves the texture as it is.
		bool ReadSize(byte[] d)
		{
			if (d == null || d.Length < 24)
				return false;
			if (d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF)
						return false;
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = pivot;
			s.pixelsPerUnit = pixelsPerUnit;
			if (texture != null)
				s.name = texture.name;
			return s;
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, int> ids = new Dictionary<string, int>();
	}

	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		T Get<T>(string name, T fallback)
		{
			object v;
			return properties.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}

		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetColor(string name, Color value) { properties[name] = value; }

		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
		public void SetTextureOffset(string name, Vector2 value) { properties[name + "_Offset"] = value; }
	}

	public class Renderer : Component
	{
		internal bool enabledValue = true;
		Material[] materials_ = new Material[] { new Material((Shader)null) };

		public int sortingOrder;
		public string sortingLayerName = "Default";

		/// <summary>
		/// This gives the stored material itself, whereas Unity's material getter hands out a
		/// per-renderer copy of the shared material.
		/// </summary>
		public Material material
		{
			get { return materials_.Length > 0 ? materials_[0] : null; }
			set { materials_ = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic;
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllObjects())
				{
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType<Camera>(); }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public float pixelWidth
		{
			get { return pixelRect.width; }
		}

		public float pixelHeight
		{
			get { return pixelRect.height; }
		}

		float HalfHeight
		{
			get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * 10f; }
		}

		// Maps through an orthographic view centred on the camera (a perspective camera is treated as one at distance 10).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float h = HalfHeight;
			float w = h * pixelWidth / pixelHeight;
			return new Vector3((local.x / w + 1f) * 0.5f * pixelWidth + pixelRect.x, (local.y / h + 1f) * 0.5f * pixelHeight + pixelRect.y, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight;
			float w = h * pixelWidth / pixelHeight;
			Vector3 local = new Vector3(((position.x - pixelRect.x) / pixelWidth * 2f - 1f) * w, ((position.y - pixelRect.y) / pixelHeight * 2f - 1f) * h, position.z);
			return transform.TransformPoint(local);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z);
		}

		/// <summary>
		/// The ray always points along the camera's forward, even for a perspective camera. In
		/// Unity a perspective camera's rays fan out from the camera through each pixel.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, transform.forward);
		}
	}
}
