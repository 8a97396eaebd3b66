// Stand-in for Unity's Animator, AnimationClip and ParticleSystem (UnityEngine): nothing is animated or
// emitted; animator parameters (by name or Animator.StringToHash id, one store) and particle settings keep
// the values set on them to be read back.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>Seconds. Unity derives it from the clip's curves; here the clip has none, so it is set directly.</summary>
		public float length { get; set; }
	}

	/// <summary>The clips of an animator controller; the stand-in runs no state machine.</summary>
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		/// <summary>CRC-32 of the UTF-8 name: stable for a name across runs.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Parameters[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return m_Parameters.TryGetValue(id, out object v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { m_Parameters[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return m_Parameters.TryGetValue(id, out object v) && v is int i ? i : 0; }
		/// <summary>Triggers read through GetBool, as Unity's; with no state machine to use them up they stay set until ResetTrigger.</summary>
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return m_Parameters.TryGetValue(id, out object v) && v is bool b && b; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Parameters[id] = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Parameters[id] = false; }

		/// <summary>The controller's first clip at full weight; none without a controller or clips, as in Unity.</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (m_Controller == null || m_Controller.animationClips == null || m_Controller.animationClips.Length == 0) return new AnimatorClipInfo[0];
			return new[] { new AnimatorClipInfo { clip = m_Controller.animationClips[0], weight = 1f } };
		}
	}

	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

	public sealed class ParticleSystem : Component
	{
		[SerializeField] int m_MaxParticles = 1000;
		[SerializeField] MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		/// <summary>A handle: setting a property on any copy changes the particle system, as in Unity.</summary>
		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
		}

		/// <summary>A handle: setting a property on any copy changes the particle system, as in Unity.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
		}

		[Serializable]
		public struct MinMaxCurve
		{
			ParticleSystemCurveMode m_Mode;
			float m_CurveMultiplier, m_ConstantMin, m_ConstantMax;
			AnimationCurve m_CurveMin, m_CurveMax;

			public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; }
			public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }
			public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
			public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this()
			{
				m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max;
			}
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

			public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
			/// <summary>The same value as constantMax, as in Unity.</summary>
			public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
			public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
			public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
			/// <summary>The same curve as curveMax, as in Unity.</summary>
			public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
			public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
			public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }
		}
	}
}
