using UnityEngine;

/* This component can be attached to a Particle System to control performance settings. */
public class FyEnhancedParticleSystem : MonoBehaviour
{
	bool m_IsInitialized;
	int m_DefaultMaxParticleCount;
	ParticleSystem.MinMaxCurve m_DefaultRateOverTime;
	ParticleSystem m_ParticleSystem;
	
	public bool EnhancedParticleSystemsEnabled
	{
		get { return FyPerformanceHandler.EnhanchedParticleSystemsEnabled; }
	}
	
	void OnEnable ()
	{
		CheckEnhancedParticleSystemsEnabled();
	}

	/* Tries to gather all references that are needed to perform any optimization on the particle system.
	 * Did not succeed if this object does not have a ParticleSystem component. This function returns whether init succeeded. */
	bool Initialize ()
	{
		// The defaults are captured only once, so later multiplications always start from the
		// original values instead of compounding.
		if (m_IsInitialized)
			return true;
		
		m_ParticleSystem = GetComponent<ParticleSystem>();
		
		if(m_ParticleSystem == null)
			return false;

		m_DefaultMaxParticleCount = m_ParticleSystem.main.maxParticles;
		m_DefaultRateOverTime = m_ParticleSystem.emission.rateOverTime;
		
		m_IsInitialized = true;
		return true;
	}
	
	/* Sent every time the global 'Enhanced Particle Systems' toggle changes. */
	public void OnEnhancedParticleSystemsToggled()
	{
		CheckEnhancedParticleSystemsEnabled();
	}

	void CheckEnhancedParticleSystemsEnabled ()
	{
		// Check if initialized. If not, try initialization.
		if (!Initialize())
			return;
		
		// Just create a nicely round number now. A randomly picked device is used as reference.
		int nMultiplier = FyPerformanceHandler.EnhanchedParticleSystemsEnabled ? 5 : 1;
		
		// Setting max particle numbers.
		ParticleSystem.MainModule hMain = m_ParticleSystem.main;
		hMain.maxParticles = m_DefaultMaxParticleCount * nMultiplier;
		
		// Setting emission rates over time.
		ParticleSystem.EmissionModule hEmission = m_ParticleSystem.emission;
		// The emission module and the curve are value copies, so the curve must be written back at
		// the end for the change to apply.
		ParticleSystem.MinMaxCurve hRateOverTime = hEmission.rateOverTime;
		
		if (hRateOverTime.mode == ParticleSystemCurveMode.Constant)
		{
			hRateOverTime.constant = m_DefaultRateOverTime.constant * nMultiplier;
		}
		else if (hRateOverTime.mode == ParticleSystemCurveMode.TwoConstants)
		{
			hRateOverTime.constantMin = m_DefaultRateOverTime.constantMin * nMultiplier;
			hRateOverTime.constantMax = m_DefaultRateOverTime.constantMax * nMultiplier;
		}
		else if (hRateOverTime.mode == ParticleSystemCurveMode.Curve)
		{
			hRateOverTime.curveMultiplier = m_DefaultRateOverTime.curveMultiplier * nMultiplier;
		}
		else if (hRateOverTime.mode == ParticleSystemCurveMode.TwoCurves)
		{
			hRateOverTime.curveMultiplier = m_DefaultRateOverTime.curveMultiplier * nMultiplier;
		}
		
		// Only this assignment applies the changed rate to the particle system.
		hEmission.rateOverTime = hRateOverTime;
	}
}
