/*
 * Publishes bloom values to one global shader vector. The constructor copies the given settings
 * into the base class's m_Settings. Blend lerps each value whose toggle is on in the target
 * settings. Apply packs min threshold, max threshold and strength into x, y and z of the vector
 * and sends it.
 */
using UnityEngine;

public class FyBloomEffect : FyPostProcessEffect<FyBloomSettings>
{

	const string c_BloomKeyword = "_BLOOM";
	static readonly int c_ParamId = Shader.PropertyToID("_BloomParams");
	/// <summary>
	/// Kept between Apply calls, so a component whose toggle is off keeps its last published value,
	/// or zero if it was never set.
	/// </summary>
	private Vector4 m_Parameter;

	public FyBloomEffect(FyBloomSettings settings) : base(settings, c_BloomKeyword)
	{
		if (settings != null)
		{
			m_Settings.m_MaxThreshold = settings.m_MaxThreshold;
			m_Settings.m_MinThreshold = settings.m_MinThreshold;
			m_Settings.m_Strength = settings.m_Strength;
			m_Settings.m_SetMaxThreshold = settings.m_SetMaxThreshold;
			m_Settings.m_SetMinThreshold = settings.m_SetMinThreshold;
			m_Settings.m_SetStrength = settings.m_SetStrength;
		}
	}

	public override void Blend(FyBloomSettings fromSettings, FyBloomSettings toSettings, float fAtTime)
	{
		base.Blend(fromSettings, toSettings, fAtTime);
		if (!m_Enabled)
			return;

		if (toSettings.m_SetMaxThreshold)
		{
			// Only values toggled on in toSettings are lerped, and Mathf.Lerp clamps fAtTime to
			// 0..1. For example, going from 0.3 to 3.0 at 0.5 gives 1.65.
			m_Settings.m_MaxThreshold = (Mathf.Lerp(fromSettings.m_MaxThreshold, toSettings.m_MaxThreshold, fAtTime));
		}

		if (toSettings.m_SetMinThreshold)
		{
			m_Settings.m_MinThreshold = (Mathf.Lerp(fromSettings.m_MinThreshold, toSettings.m_MinThreshold, fAtTime));
		}

		if (toSettings.m_SetStrength)
		{
			m_Settings.m_Strength = (Mathf.Lerp(fromSettings.m_Strength, toSettings.m_Strength, fAtTime));
		}
	}

	public override void Apply()
	{
		if (!m_Enabled)
			return;

		if (m_Settings.m_SetMinThreshold)
		{
			m_Parameter.x = m_Settings.m_MinThreshold;
		}
		if (m_Settings.m_SetMaxThreshold)
		{
			m_Parameter.y = m_Settings.m_MaxThreshold;
		}
		if (m_Settings.m_SetStrength)
		{
			m_Parameter.z = m_Settings.m_Strength;
		}

		// Sent even when every toggle is off, which republishes the previous vector.
		Shader.SetGlobalVector(c_ParamId, m_Parameter);
	}
}
