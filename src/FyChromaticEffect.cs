/*
 * Publishes chromatic shift values as one global shader vector. The constructor copies the given
 * settings, Blend lerps each shift whose target toggle is on, and Apply writes red shift to x and
 * blue shift to y before sending the vector.
 */
using UnityEngine;

public class FyChromaticEffect : FyPostProcessEffect<FyChromaticSettings>
{
	const string c_ChromaticKeyword = "_CHROMATIC";
	static readonly int c_ParamId = Shader.PropertyToID("_ChromaticParams");

	private Vector4 m_Parameter;

	public FyChromaticEffect(FyChromaticSettings settings) : base(settings, c_ChromaticKeyword)
	{
		if (settings != null)
		{
			m_Settings.m_BlueShift = settings.m_BlueShift;
			m_Settings.m_RedShift = settings.m_RedShift;

			m_Settings.m_SetBlueShift = settings.m_SetBlueShift;
			m_Settings.m_SetRedShift = settings.m_SetRedShift;
		}
	}

	public override void Blend(FyChromaticSettings fromSettings, FyChromaticSettings toSettings, float fAtTime)
	{
		base.Blend(fromSettings, toSettings, fAtTime);
		if (!m_Enabled)
			return;

		if (toSettings.m_SetBlueShift)
		{
			m_Settings.m_BlueShift = (Mathf.Lerp(fromSettings.m_BlueShift, toSettings.m_BlueShift, fAtTime));
		}

		if (toSettings.m_SetRedShift)
		{
			m_Settings.m_RedShift = (Mathf.Lerp(fromSettings.m_RedShift, toSettings.m_RedShift, fAtTime));
		}
	}

	public override void Apply()
	{
		if (!m_Enabled)
			return;

		if (m_Settings.m_SetRedShift)
		{
			// Red goes to x and blue to y, the reverse of the order in which Blend handles them.
			m_Parameter.x = m_Settings.m_RedShift;
		}
		if (m_Settings.m_SetBlueShift)
		{
			m_Parameter.y = m_Settings.m_BlueShift;
		}

		Shader.SetGlobalVector(c_ParamId, m_Parameter);
	}
}
