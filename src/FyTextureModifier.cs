/*
 * Drives one texture scale/offset vector of a renderer through a property block. Setup must run
 * first to cache the renderer and property id and to seed the block from the shared material.
 * SetPropertyValue and GetPropertyValue then read and write the renderer's current block.
 */
using UnityEngine;

[System.Serializable]
public class FyTextureModifier : FyMaterialPropertyModifier<Vector4>
{
	Renderer m_MeshRenderer;
	int m_PropertyId;

	public FyMaterialPropertyID.Texture m_Texture;

	public override void SetPropertyValue(Vector4 vTextureParams)
	{
		// Reading the current block first keeps any other properties already on it.
		m_MeshRenderer.GetPropertyBlock(s_PropertyBlock);
		s_PropertyBlock.SetVector(m_PropertyId, vTextureParams);
		m_MeshRenderer.SetPropertyBlock(s_PropertyBlock);
	}

	public override Vector4 GetPropertyValue()
	{
		if (m_MeshRenderer == null)
			return new Vector4();

		m_MeshRenderer.GetPropertyBlock(s_PropertyBlock);

		return s_PropertyBlock.GetVector(m_PropertyId);
	}

	public override MaterialPropertyBlock Setup(MaterialPropertyBlock block, Renderer meshRenderer)
	{
		if (s_PropertyBlock == null)
		{
			s_PropertyBlock = new MaterialPropertyBlock();
		}
		m_PropertyId = FyMaterialPropertyID.GetTexturePropertyID(m_Texture);
		this.m_MeshRenderer = meshRenderer;

		// Seeds the block with the material's own vector, so nothing visibly changes until a value
		// is set.
		block.SetVector(m_PropertyId, m_MeshRenderer.sharedMaterial.GetVector(m_PropertyId));

		return block;
	}
}
