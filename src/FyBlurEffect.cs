/*
 * Publishes a global blur amount. The constructor copies the given settings, Blend lerps the
 * amount when the target's toggle is on, and Apply sets the global float only while its own toggle
 * is on, so the last sent value otherwise stays in effect.
 */
using UnityEngine;

public class FyBlurEffect : FyPostProcessEffect<FyBlurSettings>
{

	const string c_BlurKeyword = "_BLUR";
	static readonly int c_ParamId = Shader.PropertyToID("_BlurAmount");


	public FyBlurEffect(FyBlurSettings settings) : base(settings, c_BlurKeyword)
	{
		if (settings != null)
		{
			m_Settings.m_BlurAmount = settings.m_BlurAmount;
			m_Settings.m_SetBlurAmount = settings.m_SetBlurAmount;
		}
	}

	public override void Blend(FyBlurSettings fromSettings, FyBlurSettings toSettings, float fAtTime)
	{
		base.Blend(fromSettings, toSettings, fAtTime);
		if (!m_Enabled)
			return;

		if (toSettings.m_SetBlurAmount)
		{
			m_Settings.m_BlurAmount = (Mathf.Lerp(fromSettings.m_BlurAmount, toSettings.m_BlurAmount, fAtTime));
		}
	}

	public override void Apply()
	{
		if (!m_Enabled)
			return;

		if (m_Settings.m_SetBlurAmount)
		{
			Shader.SetGlobalFloat(c_ParamId, m_Settings.m_BlurAmount);
		}
	}
}
