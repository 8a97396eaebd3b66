using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

/* This is a handler class that can be used to determine 
 * Performance settings through some in-editor predifined list of iOS devices. */
public class FyPerformanceHandler : MonoBehaviour, IFyEventListener
{
	static int m_CurrentDispensabilityLevel;
	static bool m_EnhanchedParticleSystemsEnabled;
	static bool m_SharpeningEnabled = true;
	

	[SerializeField] PerformanceGroupInfo[] m_PerformanceGroups;
	[SerializeField] FyEventAsset[] m_TriggeringEvents;


	static int m_DefaultScreenWidth;
	static int m_DefaultScreenHeight;
	
	public static int CurrentDispensabilityLevel
	{
		get { return m_CurrentDispensabilityLevel; }
	}
	
	public static bool EnhanchedParticleSystemsEnabled
	{
		get { return m_EnhanchedParticleSystemsEnabled; }
	}
	
	public static bool SharpeningEnabled
	{
		get { return m_SharpeningEnabled; }
	}
	
	public PerformanceGroupInfo[] PerformanceGroups
	{
		get { return m_PerformanceGroups; }
	}
	

	void Awake ()
	{
		// Register to all trigger events.
		for (int i = 0; i < m_TriggeringEvents.Length; ++i)
		{
			m_TriggeringEvents[i].Register(this);
		}
	}
	
	void OnDestroy ()
	{
		// Deregister from all trigger events.
		for (int i = 0; i < m_TriggeringEvents.Length; ++i)
		{
			m_TriggeringEvents[i].Deregister(this);
		}
	}
	
	void OnEnable ()
	{
		DoOptimizations();
	}
	
	
	/* Called from editor to create a new performance settings group. */
	public void AddNewPerformanceGroup ()
	{
		m_PerformanceGroups = FyTypes.Append(m_PerformanceGroups, new[] { new PerformanceGroupInfo() });
	}
	
	/* Called from editor to remove a specific performance setting. */
	public void RemovePerformanceGroup (int index)
	{
		List<PerformanceGroupInfo> aNewList = new List<PerformanceGroupInfo> (m_PerformanceGroups);
		aNewList.RemoveAt (index);
		m_PerformanceGroups = aNewList.ToArray ();
	}
	
	/* Implementation of IFyEventListener inteface. */
	public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
	{
		if(m_TriggeringEvents.Contains(hAsset))
        {
			DoOptimizations();
		}
	}
	
	
	[System.Serializable]
	public class PerformanceGroupInfo
	{
		public string Name = string.Empty;
		[Tooltip("These devices will be affected by the setting in this group.")]
		public int[] InfluencedIOSDevices = new int[0];
		
		[Tooltip("This affects all objects with a 'FyDisensableObject' component on it. If the value on the component is equal to or higher than this value, the object will be disabled.")]
		public int DispensabilityLevel;
		
		[Tooltip("If enabled, selected Particly Systems will be enhanced visually.")]
		public bool EnhancedParticleSystems;
		
		[Tooltip("The maximum LOD used for shaders. The value is set globally for all shaders. Leave at 0 to not change Shader LOD.")]
		public int MaxShaderLOD;
		
		[Tooltip("Set resolution to a factor of the device's native resolution. Leave at 1 to not change resolution.")]
		public float ResolutionFactor = 1.0f;
		
		[Tooltip("Target framerate for this device group. Leave at -1 to not limit framerate.")]
		public int TargetFrameRate = -1;
		
		[Tooltip("Global runtime settings for post processing in the game.")]
		public FyPostProcessGlobalRuntimeSettings PostProcessingSettings = new FyPostProcessGlobalRuntimeSettings();
	}
	

	public void DoOptimizations()
	{
		// The first group listing this device applies; off iOS the generation is Unknown (0).
		int nDevice = (int)UnityEngine.iOS.Device.generation;
		for (int i = 0; i < m_PerformanceGroups.Length; ++i)
		{
			PerformanceGroupInfo hGroup = m_PerformanceGroups [i];
			if (hGroup.InfluencedIOSDevices.Contains (nDevice))
			{
				SetDispensabilityLevel (hGroup.DispensabilityLevel);
				SetEnhancedParticleSystemsEnabled (hGroup.EnhancedParticleSystems);
				SetShaderLOD (hGroup.MaxShaderLOD);
				SetScreenResolution (hGroup.ResolutionFactor);
				SetTargetFramerate (hGroup.TargetFrameRate);
				SetPostProcessingGlobalRuntimeSettings (hGroup.PostProcessingSettings);
				return;
			}
		}
	}

	void RefreshDeviceLists ()
	{
	}
	
	/* Set the overall video dispensability level. */
	void SetDispensabilityLevel (int dispensabilityLevel)
	{
		m_CurrentDispensabilityLevel = dispensabilityLevel;
		
		FyDispensableObject[] aDispensableObjects = Resources.FindObjectsOfTypeAll<FyDispensableObject> ();
		for (int i = 0; i < aDispensableObjects.Length; ++i)
		{
			aDispensableObjects [i].OnDispensabilityLevelSet ();
		}
	}
	
	/* Set whether enhanced particle systems should be played (if they exist). */
	void SetEnhancedParticleSystemsEnabled (bool enabled)
	{
		m_EnhanchedParticleSystemsEnabled = enabled;
		
		FyEnhancedParticleSystem[] aEnhancedParticleSystems = Resources.FindObjectsOfTypeAll<FyEnhancedParticleSystem> ();
		for (int i = 0; i < aEnhancedParticleSystems.Length; ++i)
		{
			aEnhancedParticleSystems [i].OnEnhancedParticleSystemsToggled ();
		}
	}
	
	/* Set the Shader LOD (globally) to this maximum. */
	void SetShaderLOD (int lod)
	{
		Shader.globalMaximumLOD = lod;
	}
	
	/* Set the screen resolution to this value. */
	void SetScreenResolution (float resolutionFactor)
	{
		// Store the default width and height on app start, since these values may change when the screen resolution is altered.
		if (m_DefaultScreenWidth == 0)
		{
			m_DefaultScreenWidth = Screen.width;
		}

		if (m_DefaultScreenHeight == 0)
		{
			m_DefaultScreenHeight = Screen.height;
		}
			
		int width = m_DefaultScreenWidth;
		int height = m_DefaultScreenHeight;

		width = (int)(width * resolutionFactor);
		height = (int)(height * resolutionFactor);

		Debug.Log("Set Screen Resolution = " + width + "x" + height);
		Screen.SetResolution(width, height, true);
	}
	
	/* Set the target framerate. */
	void SetTargetFramerate (int framerate)
	{
		Application.targetFrameRate = framerate;
	}
	
	void SetPostProcessingGlobalRuntimeSettings(FyPostProcessGlobalRuntimeSettings settings)
	{
		FyPostProcessGlobalRuntimeSettings.ApplyNewCurrentSettings(settings);
	}

	#if UNITY_EDITOR
	
		void OnValidate ()
		{
	Undo.RecordObject ( this, "FyPerformanceHandler PerformanceGroups" );
	PrefabUtility.RecordPrefabInstancePropertyModifications ( this );
			
			for (int i = 0; i < m_PerformanceGroups.Length; ++i)
			{
				// If a shader LOD value is 0, take it as 'do not care'. This means that this group will not change Shader LOD.
				// This has to be done since we store values in the group that shouldn't have much meaning if the value is 0 (like a screen resolution of 0 or a target framerate of 0).
				// But the default value of them should be 'do not care' instead of 0.
				if (m_PerformanceGroups [i].MaxShaderLOD == 0)
				{
					m_PerformanceGroups [i].MaxShaderLOD = 99999;
				}
				
				// Same is for resolution.
				if (m_PerformanceGroups [i].ResolutionFactor == 0)
				{
					m_PerformanceGroups [i].ResolutionFactor = 1.0f;
				}
				
				// Same is for target framerate.
				if (m_PerformanceGroups [i].TargetFrameRate == 0)
				{
					m_PerformanceGroups [i].TargetFrameRate = -1;
				}
			}
		}
	#endif
}
