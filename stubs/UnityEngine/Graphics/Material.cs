// Stand-in for Unity's Shader, Material and MaterialPropertyBlock (UnityEngine): nothing is drawn; property
// values (by name or Shader.PropertyToID id, one store), keywords and shader globals are kept to be read back.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The values of shader properties by id: a material's, a property block's or the global ones.</summary>
	internal sealed class PropertyStore
	{
		readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		public void Set(int id, object value) { m_Values[id] = value; }
		public void Clear() { m_Values.Clear(); }
		public void CopyFrom(PropertyStore other) { m_Values.Clear(); foreach (var p in other.m_Values) m_Values[p.Key] = p.Value; }

		public float GetFloat(int id)
		{
			if (!m_Values.TryGetValue(id, out object v)) return 0f;
			return v is float f ? f : v is int i ? i : 0f;
		}
		public int GetInt(int id)
		{
			if (!m_Values.TryGetValue(id, out object v)) return 0;
			return v is int i ? i : v is float f ? (int)f : 0;
		}
		// Unity keeps colours and vectors alike as four floats.
		public Vector4 GetVector(int id)
		{
			if (!m_Values.TryGetValue(id, out object v)) return Vector4.zero;
			return v is Vector4 x ? x : v is Color c ? (Vector4)c : Vector4.zero;
		}
		public Color GetColor(int id)
		{
			if (!m_Values.TryGetValue(id, out object v)) return new Color(0f, 0f, 0f, 0f);
			return v is Color c ? c : v is Vector4 x ? (Color)x : new Color(0f, 0f, 0f, 0f);
		}
		public Texture GetTexture(int id) { return m_Values.TryGetValue(id, out object v) ? v as Texture : null; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
		static readonly PropertyStore s_Globals = new PropertyStore();
		static readonly HashSet<string> s_Keywords = new HashSet<string>();

		Shader() { }

		/// <summary>No shader source exists here: any name gives a placeholder shader of that name (one per name).</summary>
		public static Shader Find(string name)
		{
			// Unity gives null for a shader name it cannot find, but this lookup never fails.
			if (!s_Found.TryGetValue(name, out Shader s) || !s) s_Found[name] = s = new Shader { name = name };
			return s;
		}

		/// <summary>A stable id per property name for the whole run, as Unity's.</summary>
		public static int PropertyToID(string name)
		{
			if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
			return id;
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
		public static bool IsKeywordEnabled(string keyword) { return s_Keywords.Contains(keyword); }

		public static void SetGlobalFloat(int nameID, float value) { s_Globals.Set(nameID, value); }
		public static void SetGlobalInt(string name, int value) { SetGlobalInt(PropertyToID(name), value); }
		public static void SetGlobalInt(int nameID, int value) { s_Globals.Set(nameID, value); }
		public static void SetGlobalVector(int nameID, Vector4 value) { s_Globals.Set(nameID, value); }
		public static void SetGlobalColor(int nameID, Color value) { s_Globals.Set(nameID, value); }
		public static void SetGlobalTexture(int nameID, Texture value) { s_Globals.Set(nameID, value); }
		public static float GetGlobalFloat(int nameID) { return s_Globals.GetFloat(nameID); }
		public static float GetGlobalFloat(string name) { return GetGlobalFloat(PropertyToID(name)); }
		public static int GetGlobalInt(int nameID) { return s_Globals.GetInt(nameID); }
		public static int GetGlobalInt(string name) { return GetGlobalInt(PropertyToID(name)); }
		public static Vector4 GetGlobalVector(int nameID) { return s_Globals.GetVector(nameID); }
		public static Vector4 GetGlobalVector(string name) { return GetGlobalVector(PropertyToID(name)); }
		public static Color GetGlobalColor(int nameID) { return s_Globals.GetColor(nameID); }
		public static Color GetGlobalColor(string name) { return GetGlobalColor(PropertyToID(name)); }
		public static Texture GetGlobalTexture(int nameID) { return s_Globals.GetTexture(nameID); }
		public static Texture GetGlobalTexture(string name) { return GetGlobalTexture(PropertyToID(name)); }

		/// <summary>Forgets the global values, keywords and LOD (for a fresh engine); ids stay as they were.</summary>
		internal static void Reset() { s_Globals.Clear(); s_Keywords.Clear(); globalMaximumLOD = int.MaxValue; s_Found.Clear(); }
	}

	public class Material : Object
	{
		internal readonly PropertyStore m_Properties = new PropertyStore();
		/// <summary>The renderer that made this material as its own copy through Renderer.material.</summary>
		internal Renderer m_Owner;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Properties.CopyFrom(source.m_Properties);
		}

		public Shader shader { get; set; }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { m_Properties.Set(nameID, value); }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return m_Properties.GetFloat(nameID); }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { m_Properties.Set(nameID, value); }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return m_Properties.GetColor(nameID); }
		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { m_Properties.Set(nameID, value); }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID) { return m_Properties.GetVector(nameID); }
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly PropertyStore m_Properties = new PropertyStore();

		public void Clear() { m_Properties.Clear(); }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { m_Properties.Set(nameID, value); }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { m_Properties.Set(nameID, value); }
		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { m_Properties.Set(nameID, value); }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return m_Properties.GetFloat(nameID); }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return m_Properties.GetColor(nameID); }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID) { return m_Properties.GetVector(nameID); }
	}
}
