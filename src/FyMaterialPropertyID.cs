/*
 * Maps the color and texture enums to cached shader property ids by casting each enum value to an
 * array index.
 */
using UnityEngine;


public static class FyMaterialPropertyID
{
	public enum Color
	{
		TINT,
		EMISSION
	}

	public enum Texture
	{
		MAIN,
		MASK
	}

	public const string c_TintColor = "_TintColor";
	public const string c_EmissionColor = "_EmissionColor";

	/// <summary>
	/// The _ST names refer to Unity's per-texture scale/offset vector.
	/// </summary>
	public const string c_MainTex = "_MainTex_ST";
	public const string c_MaskTex = "_MaskTex_ST";

	/// <summary>
	/// Array order must match the enum order, because lookup indexes by the enum's integer value.
	/// </summary>
	static readonly int[] s_ColorPropertyId = {
		Shader.PropertyToID(c_TintColor),
		Shader.PropertyToID(c_EmissionColor)
	};

	static readonly int[] s_TexturePropertyId = {
		Shader.PropertyToID(c_MainTex),
		Shader.PropertyToID(c_MaskTex)
	};

	public static int GetColorPropertyID(Color eColor)
	{
		return s_ColorPropertyId[(int)eColor];
	}

	public static int GetTexturePropertyID(Texture eTexture)
	{
		return s_TexturePropertyId[(int)eTexture];
	}
}
