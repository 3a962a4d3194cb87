// Stand-in for Unity's renderers, sprites, textures, materials and shaders: they hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 }
	public enum FilterMode { Point }

	public class Renderer : Component
	{
		Material m_Material;
		bool m_Instanced;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }
		// as in Unity, reading material gives this renderer its own copy of the shared one
		public Material material
		{
			get
			{
				if (!m_Instanced) { m_Material = m_Material == null ? new Material() : m_Material.Copy(); m_Instanced = true; }
				return m_Material;
			}
			set { sharedMaterial = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Sprite() { }
		public Sprite(Texture2D texture, float pixelsPerUnit = 100f) { this.texture = texture; this.pixelsPerUnit = pixelsPerUnit; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		/// <summary>
		/// Format and mip chain are ignored: pixels are kept as one Color per texel whatever format
		/// is asked for.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width; this.height = height; m_Pixels = new Color[width * height];
		}
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) { colors.CopyTo(m_Pixels, 0); }
		/// <summary>
		/// Apply does nothing here; SetPixels already writes into the array that GetPixels copies.
		/// </summary>
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetTexture(string name, Texture value) { m_Values[name] = value; }
		internal Material Copy()
		{
			Material m = new Material();
			m.name = name + " (Instance)";
			foreach (KeyValuePair<string, object> kv in m_Values) m.m_Values[kv.Key] = kv.Value;
			return m;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();
		public static void SetGlobalFloat(string name, float value) { s_Floats[name] = value; }
	}
}
