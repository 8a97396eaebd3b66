/*
 * Each LateUpdate reads the target's current local position, Euler rotation or scale, overwrites
 * components from the variable asset through the swizzle settings, multiplies by m_Scalars and
 * writes the result back. Variable types are matched exactly, so a type not listed leaves the
 * transform's own value to be scaled and written.
 */
using UnityEngine;

// copies a variable's contents to a transform with swizzling and arbitrary scaling vector
public class FyTransformVariable : MonoBehaviour
{
	enum Aspect
	{
		POSITION,
		ROTATION,
		SCALE
	}

	enum Axis
	{
		X,
		Y,
		Z
	}

	[FyRequired]
	[SerializeField] ScriptableObject m_Variable;
	[SerializeField] Aspect m_Aspect;
	/// <summary>
	/// Which source component feeds each of x, y and z; the defaults map straight across.
	/// </summary>
	[SerializeField] Axis m_SwizzleX;
	[SerializeField] Axis m_SwizzleY = Axis.Y;
	[SerializeField] Axis m_SwizzleZ = Axis.Z;
	[SerializeField] Vector3 m_Scalars = Vector3.one;

	[SerializeField] FyComponent m_Target = new FyComponent(typeof(Transform));

	private void Reset()
	{
		m_Target.SetToValue(transform);
	}

	private void LateUpdate()
	{
		// This is hacky. Allows to properly work with a wide variety of types with locked swizzling.
		var t = m_Target.Get().transform;
		var vNewValue = new Vector3();

		var hVariableType = m_Variable.GetType();

		switch (m_Aspect)
		{
			case Aspect.POSITION: { vNewValue = t.localPosition; break; }
			case Aspect.ROTATION: { vNewValue = t.localEulerAngles; break; }
			case Aspect.SCALE: { vNewValue = t.localScale; break; }
		}

		if (hVariableType == typeof(FyFloatAsset))
		{
			var value = (m_Variable as FyFloatAsset).Get();

			// A float feeds only the components whose swizzle is X; the rest keep the transform's
			// current value.
			if (m_SwizzleX == Axis.X) { vNewValue.x = value; }
			if (m_SwizzleY == Axis.X) { vNewValue.y = value; }
			if (m_SwizzleZ == Axis.X) { vNewValue.z = value; }
		}
		else if (hVariableType == typeof(FyVector2Asset))
		{
			var value = (m_Variable as FyVector2Asset).Get();

			// A Vector2 has no z, so a component swizzled to Z keeps its current value.
			if (m_SwizzleX == Axis.X) { vNewValue.x = value.x; } else if (m_SwizzleX == Axis.Y) { vNewValue.x = value.y; }
			if (m_SwizzleY == Axis.X) { vNewValue.y = value.x; } else if (m_SwizzleY == Axis.Y) { vNewValue.y = value.y; }
			if (m_SwizzleZ == Axis.X) { vNewValue.z = value.x; } else if (m_SwizzleZ == Axis.Y) { vNewValue.z = value.y; }
		}
		else if (hVariableType == typeof(FyVector3Asset))
		{
			var value = (m_Variable as FyVector3Asset).Get();

			// Example: value (1, 2, 3) with swizzles Z, Y, X gives (3, 2, 1).
			if (m_SwizzleX == Axis.X) { vNewValue.x = value.x; } else if (m_SwizzleX == Axis.Y) { vNewValue.x = value.y; } else { vNewValue.x = value.z; }
			if (m_SwizzleY == Axis.X) { vNewValue.y = value.x; } else if (m_SwizzleY == Axis.Y) { vNewValue.y = value.y; } else { vNewValue.y = value.z; }
			if (m_SwizzleZ == Axis.X) { vNewValue.z = value.x; } else if (m_SwizzleZ == Axis.Y) { vNewValue.z = value.y; } else { vNewValue.z = value.z; }
		}
		else if (hVariableType == typeof(FyComponentAsset))
		{
			// A component asset copies another object's transform; with no component set, the
			// frame is skipped and the target left as it is.
			var hValue = (m_Variable as FyComponentAsset).Get() == null ? null : (m_Variable as FyComponentAsset).Get().transform;
			if (hValue == null)
			{
				return;
			}

			Vector3 vSource;
			switch (m_Aspect)
			{
				case Aspect.POSITION: { vSource = hValue.position; break; }
				case Aspect.ROTATION: { vSource = hValue.localEulerAngles; break; }
				default: { vSource = hValue.localScale; break; }
			}

			if (m_SwizzleX == Axis.X) { vNewValue.x = vSource.x; } else if (m_SwizzleX == Axis.Y) { vNewValue.x = vSource.y; } else { vNewValue.x = vSource.z; }
			if (m_SwizzleY == Axis.X) { vNewValue.y = vSource.x; } else if (m_SwizzleY == Axis.Y) { vNewValue.y = vSource.y; } else { vNewValue.y = vSource.z; }
			if (m_SwizzleZ == Axis.X) { vNewValue.z = vSource.x; } else if (m_SwizzleZ == Axis.Y) { vNewValue.z = vSource.y; } else { vNewValue.z = vSource.z; }
		}

		// Set!
		switch (m_Aspect)
		{
			// Scalars multiply per axis after swizzling. Example: vNewValue (2,3,4) with scalars
			// (1,0.5,-1) gives (2,1.5,-4).
			case Aspect.POSITION: { t.localPosition = Vector3.Scale(vNewValue, m_Scalars); break; }
			case Aspect.ROTATION: { t.localEulerAngles = Vector3.Scale(vNewValue, m_Scalars); break; }
			case Aspect.SCALE: { t.localScale = Vector3.Scale(vNewValue, m_Scalars); break; }
		}
	}
}
