// Stand-in for Unity's Renderer, MeshRenderer, LineRenderer, Mesh and MeshFilter (UnityEngine, UnityEngine.Rendering):
// nothing is drawn; materials (Renderer.material makes the renderer's own copy once, like Unity), property
// blocks, line points and mesh arrays are kept for the game and the tests to read back.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
	public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] bool m_ReceiveShadows = true;
		[SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
		[SerializeField] LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
		[SerializeField] ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
		public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
		public LightProbeUsage lightProbeUsage { get { return m_LightProbeUsage; } set { m_LightProbeUsage = value; } }
		public ReflectionProbeUsage reflectionProbeUsage { get { return m_ReflectionProbeUsage; } set { m_ReflectionProbeUsage = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		/// <summary>The renderer's own material: the first read copies the shared one (named "... (Instance)")
		/// and puts the copy in its place, as Unity does; an assigned material is used as it is.</summary>
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || m.m_Owner == this) return m;
				var copy = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
				m_Materials[0] = copy;
				return copy;
			}
			set { sharedMaterial = value; }
		}

		/// <summary>Copies the block's values onto the renderer (an empty block clears them).</summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null) m_Block.Clear(); else m_Block.m_Properties.CopyFrom(properties.m_Properties);
		}
		/// <summary>Replaces dest's values with the renderer's.</summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.m_Properties.CopyFrom(m_Block.m_Properties); }
	}

	public class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_UseWorldSpace = true;
		[SerializeField] Gradient m_ColorGradient;

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
		public Gradient colorGradient { get { return m_ColorGradient; } set { m_ColorGradient = value; } }

		/// <summary>Growing keeps the points there are and adds points at the origin.</summary>
		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			m_Positions[index] = position;
		}
		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
			return m_Positions[index];
		}
		/// <summary>Like Unity: copies at most positionCount points and leaves positionCount as it is.</summary>
		public void SetPositions(Vector3[] positions)
		{
			Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Color[] m_Colors = new Color[0];

		public Mesh() { }

		public int vertexCount { get { return m_Vertices.Length; } }
		/// <summary>Reads give copies, as Unity's.</summary>
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		/// <summary>Empty until set; a set array must be empty or have one colour per vertex.</summary>
		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set
			{
				if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
				{
					Debug.LogError("Mesh.colors is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
					return;
				}
				m_Colors = value == null ? new Color[0] : (Color[])value.Clone();
			}
		}
		public void MarkDynamic() { }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		Mesh m_Instance;
		/// <summary>The filter's own copy of the shared mesh, made on the first read and drawn from then on, as Unity's.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Instance == null || m_Mesh != m_Instance)
					m_Mesh = m_Instance = new Mesh { name = m_Mesh.name + " (Instance)", vertices = m_Mesh.vertices, colors = m_Mesh.colors };
				return m_Instance;
			}
		}
	}
}
