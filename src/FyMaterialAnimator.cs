/*
 * Pushes inspector-set color and texture tiling/offset into a FyMaterialModifier on every Update,
 * including in edit mode, while m_IsAnimating is on.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FyMaterialAnimator : MonoBehaviour
{
	public FyMaterialModifier m_TargetMaterialModifier;

	[FyToggle("On", "Off")]
	public bool m_IsAnimating = false;

	[Header("Color")]
	[FyToggle("Yes", "No")]
	public bool m_OverrideColor = false;
	[ColorUsage(true, true)]
	public Color m_Color;

	[Header("Texture Parameters")]
	[FyToggle("Yes", "No")]
	public bool m_OverrideTextureParams = false;
	public Vector2 m_TextureOffset = Vector2.zero;
	public Vector2 m_TextureTiling;


	void Reset()
	{
		m_TargetMaterialModifier = GetComponent<FyMaterialModifier>();
	}

	public void Update()
	{
		if (m_IsAnimating)
		{
			AnimateProperties();
		}
	}

	void AnimateProperties()
	{

		if (m_OverrideColor)
		{
			m_TargetMaterialModifier.SetColor(m_Color);
		}
		if (m_OverrideTextureParams)
		{
			// Tiling goes to xy and offset to zw, following Unity's _ST scale-and-translate
			// layout.
			m_TargetMaterialModifier.SetTextureParams(new Vector4(m_TextureTiling.x, m_TextureTiling.y, m_TextureOffset.x, m_TextureOffset.y));
		}
	}

}
