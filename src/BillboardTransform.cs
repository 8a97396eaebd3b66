/*
 * Turns this object to face a camera every frame and can also scale it by its distance to that
 * camera. The camera is looked up from m_CameraTransform on enable and again each frame until it
 * is found.
 */
using UnityEngine;

public class BillboardTransform : MonoBehaviour
{
	[SerializeField]
	private FyComponent m_CameraTransform;
	[FyToggle( "On", "Off" )]
	public bool m_DistanceScaling = true;
	public float m_MinDistance = 0.0f;
	public float m_MaxDistance;
	public AnimationCurve m_DistanceCurve;

	private Transform m_CameraTarget;

	void OnEnable()
	{
		TryGetTransform();
	}

	void Update()
	{
		if( m_CameraTarget != null )
		{
			//Do scaling first because calling LookAt messes with the scaling.
			if( m_DistanceScaling )
			{
				//Scale using distance curve
				float dist = Vector3.Distance( transform.position, m_CameraTarget.position );
				// For min 0, max 10 and distance 5, InverseLerp gives 0.5 as the curve input;
				// distances outside the range clamp to 0 or 1.
				float scale = m_DistanceCurve.Evaluate( Mathf.InverseLerp( m_MinDistance, m_MaxDistance, dist ) );
				transform.localScale = Vector3.one * scale;
			}

			transform.LookAt( m_CameraTarget );
		}
		else
		{
			TryGetTransform();
		}
	}

	private void TryGetTransform()
	{
		if( m_CameraTransform.Get() != null )
		{
			m_CameraTarget = m_CameraTransform.Get().transform;
		}
	}
}
