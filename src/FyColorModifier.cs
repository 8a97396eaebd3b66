/*
 * Drives one color property of a renderer, either through a material property block or by
 * rewriting per-vertex mesh colors. Setup chooses the path and caches the renderer, filter and
 * property id that SetPropertyValue and GetPropertyValue rely on. In vertex mode the mesh's
 * original colors are kept as a mask, and every new color is multiplied into them.
 */
using UnityEngine;

[System.Serializable]
public class FyColorModifier : FyMaterialPropertyModifier<Color>
{
	[System.Serializable]
	public enum ModifierMode
	{
		VERTEX,
		MATERIAL
	}

	public ModifierMode m_Mode = ModifierMode.MATERIAL;

	[ColorUsage(true, true)]
	public Color m_InitialColor = Color.white;

	public FyMaterialPropertyID.Color m_ColorProperty;

	Renderer m_MeshRenderer;
	MeshFilter m_MeshFilter;
	Mesh m_Mesh;
	Color[] m_ColorMask;
	Color m_VertexColor;
	int m_PropertyId;

	public override MaterialPropertyBlock Setup(MaterialPropertyBlock block, Renderer renderer)
	{
		// The static block belongs to the closed generic type, so all color modifiers share it,
		// while texture modifiers use a separate one.
		if (s_PropertyBlock == null)
		{
			s_PropertyBlock = new MaterialPropertyBlock();
		}
		m_MeshRenderer = renderer;
		m_PropertyId = FyMaterialPropertyID.GetColorPropertyID(m_ColorProperty);
		m_MeshFilter = renderer.GetComponent<MeshFilter>();

		if ((m_MeshRenderer == null) || (m_MeshFilter == null))
			return block;

		// Vertex mode applies only to meshes under 300 vertices; larger meshes fall back to the
		// property block path.
		var bOptimized = m_MeshFilter.sharedMesh.vertexCount < 300;

		if (m_Mode == ModifierMode.VERTEX && bOptimized)
		{
			m_VertexColor = m_InitialColor;
			m_Mesh = m_MeshFilter.mesh;

			// m_Mesh is the filter's own copy of the source mesh, already the one drawn; if it has
			// no colors, the white mask is used.
			if (m_Mesh.colors.Length == 0)
			{
				m_Mesh.colors = GetColorArray(m_VertexColor);
				// With a white mask, color times mask equals the color itself.
				m_ColorMask = GetColorArray(Color.white);
			}
			else
			{
				// clone original colors
				m_ColorMask = m_Mesh.colors;
				// Each vertex's original color is multiplied by the tint. For example, (1, 0.5, 0,
				// 1) times (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0, 1).
				m_Mesh.colors = GetMaskedColorArray(m_VertexColor);
			}

			m_Mesh.MarkDynamic();
			SetPropertyValue(m_InitialColor);
		}
		else
		{
			// Seeds the block with the shared material's current value, so the renderer looks
			// unchanged until a value is set.
			block.SetColor(m_PropertyId, m_MeshRenderer.sharedMaterial.GetColor(m_PropertyId));
		}
		return block;
	}

	public override void SetPropertyValue(Color value)
	{
		// A null m_Mesh means the vertex path was never set up, so the property block is used even
		// in VERTEX mode.
		if (m_Mode == ModifierMode.MATERIAL || m_Mesh == null)
		{
			// Reads the renderer's current block first, so other properties already set on it
			// survive.
			m_MeshRenderer.GetPropertyBlock(s_PropertyBlock);
			s_PropertyBlock.SetColor(m_PropertyId, value);
			m_MeshRenderer.SetPropertyBlock(s_PropertyBlock);
		}
		else
		{
			m_VertexColor = value;
			m_Mesh.colors = GetMaskedColorArray(m_VertexColor);
		}
	}

	public override Color GetPropertyValue()
	{
		if (m_Mode == ModifierMode.MATERIAL || m_Mesh == null)
		{
			m_MeshRenderer.GetPropertyBlock(s_PropertyBlock);
			return s_PropertyBlock.GetColor(m_PropertyId);
		}
		else
		{
			return m_VertexColor;
		}
	}

	Color[] GetColorArray(Color color)
	{
		var colorArray = new Color[m_MeshFilter.sharedMesh.vertexCount];
		for (int i = 0; i < colorArray.Length; i++)
		{
			colorArray[i] = color;
		}
		return colorArray;
	}

	Color[] GetMaskedColorArray(Color color)
	{
		var colorArray = new Color[m_MeshFilter.sharedMesh.vertexCount];
		for (int i = 0; i < colorArray.Length; i++)
		{
			colorArray[i] = color * m_ColorMask[i];
		}
		return colorArray;
	}

}
