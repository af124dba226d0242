// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): drawing. Nothing is drawn here: renderers,
// materials, shaders, textures, meshes, text meshes and fonts are plain holders of the state the game sets and reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_Enabled = true;
		internal Material m_SharedMaterial;
		internal bool m_MaterialInstanced;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Nothing is culled: a renderer is seen while it is enabled on an active object.
		public bool isVisible
		{
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set
			{
				m_SharedMaterial = value;
				m_MaterialInstanced = false;
			}
		}

		// The renderer's own copy of its material, made at first use.
		public Material material
		{
			get
			{
				if (!m_MaterialInstanced)
				{
					// The copy keeps the source's name unchanged, where Unity's instanced material
					// gets " (Instance)" added to its name.
					m_SharedMaterial = m_SharedMaterial == null ? new Material((Shader)null) : new Material(m_SharedMaterial);
					m_MaterialInstanced = true;
				}
				return m_SharedMaterial;
			}
			set
			{
				m_SharedMaterial = value;
				m_MaterialInstanced = true;
			}
		}

		internal virtual Bounds LocalBounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
			}
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 lo = local.min;
				Vector3 hi = local.max;
				Bounds b = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				}
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public Mesh sharedMesh;

		internal override Bounds LocalBounds
		{
			get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public sealed class LineRenderer : Renderer
	{
		internal Vector3[] m_Positions = new Vector3[0];
		public float startWidth = 1f;
		public float endWidth = 1f;

		private int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Name = shader == null ? string.Empty : shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
			m_Name = source.m_Name;
		}

		internal Material() : this((Shader)null)
		{
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_Offsets[propertyName] = offset;
		}

		private Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		private void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Scales[propertyName] = scale;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		// Every shader name is known here (nothing is drawn with it).
		public static Shader Find(string name)
		{
			// An unknown name gets a new shader here, where Unity's Shader.Find returns null for a
			// shader it cannot find.
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.m_Name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	// A texture's size and, when it was loaded from an image, that image's bytes. No pixels are kept.
	public sealed class Texture2D : Texture
	{
		private byte[] m_Png;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !ImageSize(data, out w, out h))
			{
				m_Width = 8;
				m_Height = 8;
				m_Png = null;
				return false;
			}
			m_Width = w;
			m_Height = h;
			// JPEG data sets only the size and keeps no bytes, so a later EncodeToPNG gives a
			// blank image, where Unity would encode the decoded pixels.
			m_Png = IsPng(data) ? (byte[])data.Clone() : null;
			return true;
		}

		public void Apply()
		{
		}

		// Reads the screen into the texture: nothing is drawn here, so the texture stays blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		// The loaded PNG, or a blank (transparent) PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			if (m_Png != null)
			{
				return (byte[])m_Png.Clone();
			}
			return BlankPng(Math.Max(1, m_Width), Math.Max(1, m_Height));
		}

		private static bool IsPng(byte[] d)
		{
			return d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G';
		}

		private static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = 0;
			h = 0;
			if (IsPng(d))
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		private static byte[] BlankPng(int width, int height)
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, width);
			PutInt(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static void Chunk(MemoryStream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			PutInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				body[i] = (byte)type[i];
			}
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			byte[] c = new byte[4];
			PutInt(c, 0, (int)~crc);
			s.Write(c, 0, 4);
		}
	}

	public struct BoneWeight
	{
		public int boneIndex0;
		public int boneIndex1;
		public float weight0;
		public float weight1;
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// These arrays are plain fields, so changing an element changes the mesh at once, where
		/// Unity's properties hand out copies. The bounds change only through RecalculateBounds or
		/// a direct set, where Unity also recomputes them when triangles are assigned.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Vector3[] normals = new Vector3[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		public Bounds bounds;

		public int vertexCount { get { return vertices == null ? 0 : vertices.Length; } }

		public void RecalculateBounds()
		{
			if (vertices == null || vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}

		public void RecalculateNormals()
		{
			// Every normal points back instead of being computed from the triangles as Unity does,
			// so lit results cannot be read from these.
			normals = new Vector3[vertexCount];
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = Vector3.back;
			}
		}

		public void Optimize()
		{
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			normals = new Vector3[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			boneWeights = new BoneWeight[0];
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get
			{
				// This returns the shared mesh itself, creating one only when none is set, where
				// Unity's mesh gives the filter its own copy on first use.
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public struct CharacterInfo
	{
		public int index;
		public int advance;
		public int size;
		public FontStyle style;
	}

	// A font with no glyphs: GetCharacterInfo finds none.
	public sealed class Font : Object
	{
		public Material material;

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			info = new CharacterInfo();
			return false;
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			return GetCharacterInfo(ch, out info, size, FontStyle.Normal);
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			return GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
		}
	}

	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
		public float characterSize = 1f;
		public int fontSize;
		public FontStyle fontStyle;
		public Color color = Color.white;
		public Font font;
		public float offsetZ;
	}

	public struct LayerMask
	{
		private static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		private int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		// The built-in layers by their numbers; the game's own layers (its project settings are not here) get the
		// free numbers from 8 up, in the order they are first asked for.
		public static int NameToLayer(string layerName)
		{
			lock (s_Names)
			{
				// In Unity a name not defined in the project settings gives -1. Here it is
				// assigned a new number.
				int i = s_Names.IndexOf(layerName);
				if (i >= 0)
				{
					return i;
				}
				if (s_Names.Count >= 32 || string.IsNullOrEmpty(layerName))
				{
					return -1;
				}
				s_Names.Add(layerName);
				return s_Names.Count - 1;
			}
		}
	}
}
