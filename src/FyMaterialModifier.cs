/*
 * Configures a renderer's property block through a color modifier and a texture modifier, each
 * enabled by its own toggle. Setup runs on enable and after inspector changes. The public getters
 * and setters log an error and return a default value when their modifier is disabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FyMaterialModifier : MonoBehaviour
{
	[FyToggle]
	public bool m_ModifyTexture = false;

	[FyToggle]
	public bool m_ModifyColor = true;

	public FyColorModifier m_ColorModifier = new FyColorModifier();
	public FyTextureModifier m_TextureModifier = new FyTextureModifier();

	void OnEnable()
	{
		Setup();
	}

	/// <summary>
	/// Rebuilds after inspector edits so a changed mode or property takes effect at once.
	/// </summary>
	void OnValidate()
	{
		Setup();
	}

	void Setup()
	{

		Renderer meshRenderer = GetComponent<Renderer>();

		if (meshRenderer == null)
		{
			Debug.LogError("No MeshRenderer attached to Material Modifier " + FyTypes.GetPath(gameObject));
			return;
		}

		// A fresh block replaces whatever block the renderer had, so only values seeded by the
		// enabled modifiers remain.
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		if (m_ModifyColor)
		{
			m_ColorModifier.Setup(block, meshRenderer);
		}

		if (m_ModifyTexture)
		{
			m_TextureModifier.Setup(block, meshRenderer);
		}
		meshRenderer.SetPropertyBlock(block);
	}

	void IssueError(string sMissingModifier)
	{
		Debug.LogError("Material modifier " + FyTypes.GetPath(gameObject) + " does not have " + sMissingModifier + " modification enabled!");
	}

	public void SetColor(Color color)
	{
		if (!m_ModifyColor)
		{
			IssueError("color");
			return;
		}
		m_ColorModifier.SetPropertyValue(color);

	}

	public Color GetColor()
	{
		if (!m_ModifyColor)
		{
			IssueError("color");
			// Color.clear stands in for the value when color modification is off.
			return Color.clear;
		}
		return m_ColorModifier.GetPropertyValue();
	}

	public void SetTextureParams(Vector4 vParams)
	{
		if (!m_ModifyTexture)
		{
			IssueError("offset");
			return;
		}
		m_TextureModifier.SetPropertyValue(vParams);
	}

	public Vector4 GetTextureParams()
	{
		if (!m_ModifyTexture)
		{
			IssueError("offset");
			// Returns zeros when texture modification is off.
			return Vector4.zero;
		}
		return m_TextureModifier.GetPropertyValue();
	}


}
