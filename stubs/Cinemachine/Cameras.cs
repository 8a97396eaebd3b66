// Stand-in for Cinemachine's cameras (namespace Cinemachine): virtual cameras with a lens, priority and a
// component pipeline (the tracked dolly puts its camera on its path), and the brain that copies the live
// virtual camera's pose and lens to its Camera each LateUpdate, blending on a change of camera.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
	public sealed class CinemachineCore
	{
		public enum Stage { Body, Aim, Noise, Finalize }
	}

	public interface ICinemachineCamera
	{
		string Name { get; }
		int Priority { get; set; }
		Transform LookAt { get; set; }
		Transform Follow { get; set; }
		GameObject VirtualCameraGameObject { get; }
		bool IsValid { get; }
	}

	[Serializable]
	public struct LensSettings
	{
		public static LensSettings Default { get { return new LensSettings(40f, 10f, 0.1f, 5000f, 0f); } }

		/// <summary>Vertical field of view in degrees.</summary>
		public float FieldOfView;
		public float OrthographicSize;
		public float NearClipPlane;
		public float FarClipPlane;
		public float Dutch;
		float m_Aspect;
		bool m_Orthographic;

		public LensSettings(float fov, float orthographicSize, float nearClip, float farClip, float dutch)
		{
			FieldOfView = fov; OrthographicSize = orthographicSize; NearClipPlane = nearClip; FarClipPlane = farClip; Dutch = dutch;
			m_Aspect = 0f; m_Orthographic = false;
		}

		/// <summary>The output camera's width over height (the screen's until a brain has set it).</summary>
		public float Aspect { get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Mathf.Max(1, Screen.height); } set { m_Aspect = value; } }
		public bool Orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }

		public static LensSettings FromCamera(Camera fromCamera)
		{
			LensSettings lens = Default;
			if (fromCamera == null) return lens;
			lens.FieldOfView = fromCamera.fieldOfView; lens.OrthographicSize = fromCamera.orthographicSize;
			lens.NearClipPlane = fromCamera.nearClipPlane; lens.FarClipPlane = fromCamera.farClipPlane;
			lens.m_Orthographic = fromCamera.orthographic; lens.m_Aspect = fromCamera.aspect;
			return lens;
		}

		public static LensSettings Lerp(LensSettings a, LensSettings b, float t)
		{
			t = Mathf.Clamp01(t);
			LensSettings r = b;
			r.FieldOfView = Mathf.Lerp(a.FieldOfView, b.FieldOfView, t);
			r.OrthographicSize = Mathf.Lerp(a.OrthographicSize, b.OrthographicSize, t);
			r.NearClipPlane = Mathf.Lerp(a.NearClipPlane, b.NearClipPlane, t);
			r.FarClipPlane = Mathf.Lerp(a.FarClipPlane, b.FarClipPlane, t);
			r.Dutch = Mathf.Lerp(a.Dutch, b.Dutch, t);
			return r;
		}
	}

	[Serializable]
	public struct CinemachineBlendDefinition
	{
		public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear, Custom }
		public Style m_Style;
		/// <summary>Seconds.</summary>
		public float m_Time;
		public AnimationCurve m_CustomCurve;

		public CinemachineBlendDefinition(Style style, float time) { m_Style = style; m_Time = time; m_CustomCurve = null; }

		public float BlendTime { get { return m_Style == Style.Cut ? 0f : m_Time; } }

		/// <summary>Weight of the incoming camera at fraction t (0..1) of the blend.</summary>
		public float Evaluate(float t)
		{
			t = Mathf.Clamp01(t);
			switch (m_Style)
			{
				case Style.Cut: return 1f;
				case Style.EaseInOut: return t * t * (3f - 2f * t);
				case Style.EaseIn: return t * t;
				case Style.EaseOut: return 1f - (1f - t) * (1f - t);
				case Style.HardIn: return t * t * t;
				case Style.HardOut: return 1f - (1f - t) * (1f - t) * (1f - t);
				case Style.Custom: return m_CustomCurve == null ? t : Mathf.Clamp01(m_CustomCurve.Evaluate(t));
				default: return t;
			}
		}
	}

	public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
	{
		static int s_Activations;
		internal int m_ActivationStamp;

		/// <summary>The live camera is the enabled one of highest priority; among equals, the one enabled last.</summary>
		public int m_Priority = 10;

		public string Name { get { return name; } }
		public int Priority { get { return m_Priority; } set { m_Priority = value; } }
		public abstract Transform LookAt { get; set; }
		public abstract Transform Follow { get; set; }
		public GameObject VirtualCameraGameObject { get { return this == null ? null : gameObject; } }
		public bool IsValid { get { return !(this == null); } }
		internal virtual LensSettings CurrentLens { get { return LensSettings.Default; } }
		internal virtual void SetAspect(float aspect) { }

		protected virtual void OnEnable() { MoveToTopOfPrioritySubqueue(); }
		public void MoveToTopOfPrioritySubqueue() { m_ActivationStamp = ++s_Activations; }

		/// <summary>Runs the camera's pipeline, which places its transform.</summary>
		public virtual void InternalUpdateCameraState(Vector3 worldUp, float deltaTime) { }
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
	{
		/// <summary>Name of the hidden child that holds the pipeline's components.</summary>
		public const string PipelineName = "cm";

		public Transform m_LookAt;
		public Transform m_Follow;
		public LensSettings m_Lens = LensSettings.Default;

		public override Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
		public override Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
		internal override LensSettings CurrentLens { get { return m_Lens; } }
		internal override void SetAspect(float aspect) { m_Lens.Aspect = aspect; }

		Transform ComponentOwner(bool create)
		{
			Transform owner = transform.Find(PipelineName);
			if (owner != null || !create) return owner;
			var go = new GameObject(PipelineName);
			go.hideFlags = HideFlags.HideInHierarchy;
			go.transform.SetParent(transform, false);
			return go.transform;
		}

		public CinemachineComponentBase[] GetComponentPipeline()
		{
			Transform owner = ComponentOwner(false);
			if (owner == null) return new CinemachineComponentBase[0];
			return owner.GetComponents<CinemachineComponentBase>().OrderBy(c => c.Stage).ToArray();
		}

		public T GetCinemachineComponent<T>() where T : CinemachineComponentBase { return GetComponentPipeline().OfType<T>().FirstOrDefault(); }
		public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage) { return GetComponentPipeline().FirstOrDefault(c => c.Stage == stage); }

		/// <summary>Adds the component to the pipeline, replacing the one at its stage.</summary>
		public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			Transform owner = ComponentOwner(true);
			T c = owner.gameObject.AddComponent<T>();
			foreach (CinemachineComponentBase old in owner.GetComponents<CinemachineComponentBase>())
				if (old != c && old.Stage == c.Stage) DestroyImmediate(old);
			return c;
		}

		public void DestroyCinemachineComponent<T>() where T : CinemachineComponentBase
		{
			foreach (CinemachineComponentBase c in GetComponentPipeline()) if (c is T) DestroyImmediate(c);
		}

		public override void InternalUpdateCameraState(Vector3 worldUp, float deltaTime)
		{
			foreach (CinemachineComponentBase c in GetComponentPipeline())
				if (c.enabled && c.IsValid) c.Apply(transform, worldUp, deltaTime);
		}

		void LateUpdate() { InternalUpdateCameraState(Vector3.up, Time.deltaTime); }
	}

	public abstract class CinemachineComponentBase : MonoBehaviour
	{
		/// <summary>The virtual camera on this object, else on its parent (the pipeline's owner).</summary>
		public CinemachineVirtualCameraBase VirtualCamera
		{
			get
			{
				var v = GetComponent<CinemachineVirtualCameraBase>();
				if (v == null && transform.parent != null) v = transform.parent.GetComponent<CinemachineVirtualCameraBase>();
				return v;
			}
		}
		public Transform FollowTarget { get { CinemachineVirtualCameraBase v = VirtualCamera; return v == null ? null : v.Follow; } }
		public Transform LookAtTarget { get { CinemachineVirtualCameraBase v = VirtualCamera; return v == null ? null : v.LookAt; } }
		public abstract CinemachineCore.Stage Stage { get; }
		public virtual bool IsValid { get { return true; } }
		internal abstract void Apply(Transform camera, Vector3 worldUp, float deltaTime);
	}

	/// <summary>Body stage: the camera sits on a path at a position in the chosen units.</summary>
	public class CinemachineTrackedDolly : CinemachineComponentBase
	{
		public enum CameraUpMode { Default, Path, PathNoRoll, FollowTarget, FollowTargetNoRoll }

		public CinemachinePathBase m_Path;
		public float m_PathPosition;
		public CinemachinePathBase.PositionUnits m_PositionUnits = CinemachinePathBase.PositionUnits.PathUnits;
		/// <summary>Offset from the path point, in the path's frame there.</summary>
		public Vector3 m_PathOffset = Vector3.zero;
		public CameraUpMode m_CameraUp = CameraUpMode.Default;

		public override CinemachineCore.Stage Stage { get { return CinemachineCore.Stage.Body; } }
		public override bool IsValid { get { return enabled && m_Path != null; } }

		internal override void Apply(Transform camera, Vector3 worldUp, float deltaTime)
		{
			if (m_Path == null) return;
			float pos = m_Path.StandardizeUnit(m_PathPosition, m_PositionUnits);
			Quaternion pathRot = m_Path.EvaluateOrientationAtUnit(pos, m_PositionUnits);
			camera.position = m_Path.EvaluatePositionAtUnit(pos, m_PositionUnits) + pathRot * m_PathOffset;
			Transform follow = FollowTarget;
			switch (m_CameraUp)
			{
				case CameraUpMode.Path: camera.rotation = pathRot; break;
				case CameraUpMode.PathNoRoll: camera.rotation = Quaternion.LookRotation(pathRot * Vector3.forward, worldUp); break;
				case CameraUpMode.FollowTarget: if (follow != null) camera.rotation = follow.rotation; break;
				case CameraUpMode.FollowTargetNoRoll: if (follow != null) camera.rotation = Quaternion.LookRotation(follow.forward, worldUp); break;
			}
		}
	}

	/// <summary>On the Camera's object: each LateUpdate the live virtual camera's pose and lens go to the Camera.</summary>
	public class CinemachineBrain : MonoBehaviour
	{
		public Transform m_WorldUpOverride;
		public bool m_IgnoreTimeScale;
		public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

		CinemachineVirtualCameraBase m_Active;
		bool m_HasOutput;
		Vector3 m_FromPosition;
		Quaternion m_FromRotation;
		LensSettings m_FromLens, m_OutLens;
		float m_BlendElapsed, m_BlendDuration;

		public Camera OutputCamera { get { return GetComponent<Camera>(); } }
		public Vector3 DefaultWorldUp { get { return m_WorldUpOverride != null ? m_WorldUpOverride.up : Vector3.up; } }
		public ICinemachineCamera ActiveVirtualCamera { get { return m_Active == null ? null : m_Active; } }
		public bool IsBlending { get { return m_BlendDuration > 0f && m_BlendElapsed < m_BlendDuration; } }
		public bool IsLive(ICinemachineCamera vcam) { return vcam != null && ReferenceEquals(vcam, ActiveVirtualCamera); }

		static CinemachineVirtualCameraBase Top()
		{
			CinemachineVirtualCameraBase best = null;
			foreach (CinemachineVirtualCameraBase v in FindObjectsOfType<CinemachineVirtualCameraBase>())
				if (best == null || v.Priority > best.Priority || (v.Priority == best.Priority && v.m_ActivationStamp > best.m_ActivationStamp)) best = v;
			return best;
		}

		void LateUpdate()
		{
			float dt = m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			CinemachineVirtualCameraBase top = Top();
			if (!ReferenceEquals(top, m_Active))
			{
				bool blend = m_HasOutput && !ReferenceEquals(m_Active, null) && top != null && m_DefaultBlend.BlendTime > 0f;
				m_BlendDuration = blend ? m_DefaultBlend.BlendTime : 0f;
				m_BlendElapsed = 0f;
				if (blend) { m_FromPosition = transform.position; m_FromRotation = transform.rotation; m_FromLens = m_OutLens; }
				m_Active = top;
			}
			if (top == null) return;

			Camera cam = OutputCamera;
			if (cam != null) top.SetAspect(cam.aspect);
			top.InternalUpdateCameraState(DefaultWorldUp, dt);
			Vector3 position = top.transform.position;
			Quaternion rotation = top.transform.rotation;
			LensSettings lens = top.CurrentLens;
			if (IsBlending)
			{
				m_BlendElapsed += dt;
				float w = m_DefaultBlend.Evaluate(m_BlendElapsed / m_BlendDuration);
				position = Vector3.Lerp(m_FromPosition, position, w);
				rotation = Quaternion.Slerp(m_FromRotation, rotation, w);
				lens = LensSettings.Lerp(m_FromLens, lens, w);
			}
			transform.SetPositionAndRotation(position, rotation);
			m_OutLens = lens;
			m_HasOutput = true;
			if (cam == null) return;
			cam.fieldOfView = lens.FieldOfView;
			cam.nearClipPlane = lens.NearClipPlane;
			cam.farClipPlane = lens.FarClipPlane;
			if (cam.orthographic) cam.orthographicSize = lens.OrthographicSize;
		}
	}
}
