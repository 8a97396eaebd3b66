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
		var vTemp = new Vector3();

		var aVariableType = m_Variable.GetType();

		switch (m_Aspect)
		{
			// Starting from the current value keeps any axis the variable does not provide
			// unchanged.
			case Aspect.POSITION: { vTemp = t.localPosition; break; }
			case Aspect.ROTATION: { vTemp = t.localEulerAngles; break; }
			case Aspect.SCALE: { vTemp = t.localScale; break; }
		}

		if (aVariableType == typeof(FyFloatAsset))
		{
			var value = (m_Variable as FyFloatAsset).Get();

			// A float only feeds axes swizzled from X; the others keep their current value.
			if (m_SwizzleX == Axis.X) { vTemp.x = value; }
			if (m_SwizzleY == Axis.X) { vTemp.y = value; }
			if (m_SwizzleZ == Axis.X) { vTemp.z = value; }
		}
		else if (aVariableType == typeof(FyVector2Asset))
		{
			var value = (m_Variable as FyVector2Asset).Get();

			// A Z swizzle finds no Z in a Vector2, so that axis keeps its current value.
			if (m_SwizzleX == Axis.X) { vTemp.x = value.x; } else if (m_SwizzleX == Axis.Y) { vTemp.x = value.y; }
			if (m_SwizzleY == Axis.X) { vTemp.y = value.x; } else if (m_SwizzleY == Axis.Y) { vTemp.y = value.y; }
			if (m_SwizzleZ == Axis.X) { vTemp.z = value.x; } else if (m_SwizzleZ == Axis.Y) { vTemp.z = value.y; }
		}
		else if (aVariableType == typeof(FyVector3Asset))
		{
			var value = (m_Variable as FyVector3Asset).Get();

			if (m_SwizzleX == Axis.X) { vTemp.x = value.x; } else if (m_SwizzleX == Axis.Y) { vTemp.x = value.y; } else { vTemp.x = value.z; }
			if (m_SwizzleY == Axis.X) { vTemp.y = value.x; } else if (m_SwizzleY == Axis.Y) { vTemp.y = value.y; } else { vTemp.y = value.z; }
			if (m_SwizzleZ == Axis.X) { vTemp.z = value.x; } else if (m_SwizzleZ == Axis.Y) { vTemp.z = value.y; } else { vTemp.z = value.z; }
		}
		else if (aVariableType == typeof(FyComponentAsset))
		{
			var hValue = (m_Variable as FyComponentAsset).Get() == null ? null : (m_Variable as FyComponentAsset).Get().transform;
			if (hValue == null)
			{
				return;
			}

			Vector3 swap;
			switch (m_Aspect)
			{
				// Position is read in world space but written to localPosition, while rotation and
				// scale are read locally.
				case Aspect.POSITION: { swap = hValue.position; break; }
				case Aspect.ROTATION: { swap = hValue.localEulerAngles; break; }
				default: { swap = hValue.localScale; break; }
			}

			if (m_SwizzleX == Axis.X) { vTemp.x = swap.x; } else if (m_SwizzleX == Axis.Y) { vTemp.x = swap.y; } else { vTemp.x = swap.z; }
			if (m_SwizzleY == Axis.X) { vTemp.y = swap.x; } else if (m_SwizzleY == Axis.Y) { vTemp.y = swap.y; } else { vTemp.y = swap.z; }
			if (m_SwizzleZ == Axis.X) { vTemp.z = swap.x; } else if (m_SwizzleZ == Axis.Y) { vTemp.z = swap.y; } else { vTemp.z = swap.z; }
		}

		// Set!
		switch (m_Aspect)
		{
			// Scalars multiply per axis after swizzling. Example: vTemp (2,3,4) with scalars
			// (1,0.5,-1) gives (2,1.5,-4).
			case Aspect.POSITION: { t.localPosition = Vector3.Scale(vTemp, m_Scalars); break; }
			case Aspect.ROTATION: { t.localEulerAngles = Vector3.Scale(vTemp, m_Scalars); break; }
			case Aspect.SCALE: { t.localScale = Vector3.Scale(vTemp, m_Scalars); break; }
		}
	}
}
