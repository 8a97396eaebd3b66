/*
 * Defines the base for modifiers that set up, write and read one typed renderer property through a
 * property block.
 */
using UnityEngine;

public abstract class FyMaterialPropertyModifier<T> where T : struct
{
	/// <summary>
	/// Static per closed generic type, so it is shared by every subclass using the same T.
	/// </summary>
	protected static MaterialPropertyBlock s_PropertyBlock = null;
	public abstract void SetPropertyValue(T value);
	public abstract T GetPropertyValue();
	public abstract MaterialPropertyBlock Setup(MaterialPropertyBlock block, Renderer meshRenderer);
}
