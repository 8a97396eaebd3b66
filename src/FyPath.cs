using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------//
//	CLASS	: FyPath				   //
//-------------------------------------//


public class FyPath : MonoBehaviour
{
	// ENUMS
	// - - - - - - - -

	public enum Route
	{
		INVALID,
		LINEAR,
		QUADRATIC,
		CUBIC
	}

	public enum ClipStyle
	{
		REFLECT,
		INTERSECT
	}

	public enum Facing
	{
		NONE,
		TANGENT,
		MOVEMENT,
		OBJECT
	}


	// INTERFACE
	//------------

	// PUBLIC

	// Functions ///////////////////

	public Route GetRoute()
	{
		RefreshControlPoints();
		return m_eRoute;
	}

	public void AlignTransform(Transform hTransform, float fT, Facing eFacingMethod, Transform hFacingObject)
	{
		if (hTransform == null)
			return;

		Vector3 vPrev = hTransform.position;

		hTransform.position = GetPoint(fT);

		switch (eFacingMethod)
		{
			case Facing.TANGENT:
				hTransform.rotation = Quaternion.LookRotation(GetTangent(fT));
				break;

			case Facing.MOVEMENT:
				Vector3 vMove = hTransform.position - vPrev;
				// The threshold keeps LookRotation away from a zero vector when the object did not
				// move. In that case the rotation is left unchanged.
				if (vMove.sqrMagnitude > 1e-06f)
					hTransform.rotation = Quaternion.LookRotation(vMove);
				break;

			case Facing.OBJECT:
				if ((hFacingObject != null) && ((hFacingObject.position - hTransform.position).sqrMagnitude > 1e-06f))
					hTransform.rotation = Quaternion.LookRotation(hFacingObject.position - hTransform.position);
				break;
		}
	}

	public Bounds GetBounds()
	{
		RefreshControlPoints();

		// Built from the four control points. A Bezier lies inside their hull, so the box can be
		// larger than the curve but never cuts it off.
		if ((m_nValidFlags & c_nValidBounds) == 0)
		{
			m_vBounds.center = m_vPt1;
			m_vBounds.size = Vector3.zero;
			m_vBounds.Encapsulate(m_vPt2);
			m_vBounds.Encapsulate(m_vPt3);
			m_vBounds.Encapsulate(m_vPt4);

			m_nValidFlags |= c_nValidBounds;
		}

		return m_vBounds;
	}

	public float GetLength()
	{
		RefreshControlPoints();

		if ((m_nValidFlags & c_nValidLength) == 0)
		{
			m_fLength = 0.0f;

			Vector3 vPt = GetPoint(0.0f);

			// An INVALID route gives zero divisions, so the length stays 0.
			int nDivisions  = GetStandardDivisions();
			float fDivisions = (float)nDivisions;

			for (int i = 1; i <= nDivisions; i += 1)
			{
				// Take an average of delta along each division
				Vector3 vNextPt = GetPoint((float)i / fDivisions);
				// The chord sum never exceeds the true arc length. More divisions bring it closer.
				m_fLength += (vNextPt - vPt).magnitude;
				vPt = vNextPt;
			}

			m_nValidFlags |= c_nValidLength;
		}

		return m_fLength;
	}

	public Vector3 GetPoint(float fT)
	{
		RefreshControlPoints();
		RefreshFactors();

		// Cubic Bezier in power form: t=0 gives m_vD (m_vPt1) and t=1 gives m_vA+m_vB+m_vC+m_vD,
		// which sums to m_vPt4. fT is not clamped, so values outside 0..1 extrapolate past the
		// ends.
		return        m_vA  *  fT *  fT *  fT +  m_vB * fT *  fT +  m_vC * fT +  m_vD;
	}

	public Vector3 GetTangent(float fT)
	{
		RefreshControlPoints();
		RefreshFactors();

		// This is the true derivative divided by 3. At t=0 it equals m_vPt2-m_vPt1, the handle
		// vector. GetSlice and GetMovement both rely on this one-third scale.
		return        m_vA * fT * fT + 0.6666667f *  m_vB * fT + 0.33333334f * m_vC;
	}

	public float GetMovement(float fT, float fSpeed)
	{
		// At the ends the tangent can be zero when a handle sits on its end point, which would
		// divide by zero.
		Vector3 vTangent = GetTangent(Mathf.Clamp(fT, 0.01f, 0.99F));		// clamping to avoid zero magnitude

		// Get an estimate of the distance to travel for the given speed
		return fT + (fSpeed / vTangent.magnitude) * 0.33333334f;
	}

	public void GetSlice(out Vector3 vPt1, out Vector3 vPt2, out Vector3 vPt3, out Vector3 vPt4, out Route eRoute, float fTA, float fTB)
	{
		float fT = (fTB - fTA);

		vPt1 =  GetPoint(fTA);
		vPt4 =  GetPoint(fTB);
		// Exact Bezier subdivision: the sub-curve over [fTA,fTB] has its handles at each end point
		// plus the local tangent scaled by the span.
		vPt2 =           vPt1 + GetTangent(fTA) * fT;
		vPt3 =           vPt4 - GetTangent(fTB) * fT;

		eRoute = m_eRoute;
	}

	public float PointDistanceSquared(ref float fT, Vector3 vPoint)
	{
		if ((m_EndPointA == null) || (m_EndPointB == null))
			return float.MaxValue;

		float fClosestSqrDistance = float.MaxValue;
		float fClosestWithinSegment;

		float fPrevT = 0.0f;
		Vector3 vPrevPt = GetPoint(0.0f);

		int nDivisions = GetStandardDivisions();
		float fDivisions = (float)nDivisions;
		for (int i = 1; i <= nDivisions; i += 1)
		{
			// Iterate over bisections
			float fNextT = (float)i / fDivisions;
			Vector3 vNextPt = GetPoint(fNextT);

			float fCurrSqrDistance = FyMath.SegmentPointDistanceSquared(vPrevPt, vNextPt, vPoint, out fClosestWithinSegment);
			if (fCurrSqrDistance < fClosestSqrDistance)
			{
				fClosestSqrDistance = fCurrSqrDistance;
				// fT is only written when a closer segment is found. It keeps the first best if
				// two segments tie.
				fT = fPrevT + ((fNextT - fPrevT) * fClosestWithinSegment);		// interpolate between the bisections
			}

			// Next iteration
			vPrevPt = vNextPt;
			fPrevT = fNextT;
		}

		return fClosestSqrDistance;
	}

	public float RayDistanceSquared(ref float fT, Ray hRay)
	{
		float fClosestSqrDistance = float.MaxValue;

		Vector3 vPrevPt = GetPoint(0.0f);

		int nDivisions = GetStandardDivisions();
		float fDivisions = nDivisions;
		float fPrevT = 0.0f;
		for (int i = 1; i <= nDivisions; i += 1)
		{
			// Iterate over bisections
			float fNextT = (float)i / fDivisions;
			Vector3 vNextPt = GetPoint(fNextT);

			float fClosestSegmentT;
			float fClosestRayT;
			float fCurrSqrDistance = FyMath.SegmentRayDistanceSquared(vPrevPt, vNextPt, hRay, out fClosestSegmentT, out fClosestRayT);
			if (fCurrSqrDistance < fClosestSqrDistance)
			{
				fClosestSqrDistance = fCurrSqrDistance;
				fT = fPrevT + ((fNextT - fPrevT) * fClosestSegmentT);		// interpolate between the bisections
			}

			// Next iteration
			vPrevPt = vNextPt;
			fPrevT = fNextT;
		}

		return fClosestSqrDistance;
	}

	public bool IntersectsSphere(ref float fT, Vector3 vSphereCenter, float fSphereRadius)
	{
		// A zero or negative radius never intersects, which also makes an unclipped end a no-op
		// during clipping.
		if (fSphereRadius <= 0.0f)
			return false;

		int nDivisions  = GetStandardDivisions();
		float fDivisions = (float)nDivisions;

		Vector3 vPrevPt = (m_EndPointA != null) ? m_EndPointA.transform.position : Vector3.zero;
		float fPrevT = 0.0f;

		for (int i = 1; i <= nDivisions; i += 1)
		{
			// Iterate over bisections
			float fNextT = (float)i / fDivisions;
			Vector3 vNextPt = GetPoint(fNextT);

			float fOutT1;
			float fOutT2;
			if (FyMath.SegmentSphereIntersect(vPrevPt, vNextPt, vSphereCenter, fSphereRadius, out fOutT1, out fOutT2) == FyMath.Intersection.OVERLAP)
			{
				// Takes the entry root if it falls inside the segment. Otherwise it uses the exit
				// root, for example when the segment starts inside the sphere.
				float fIntersect = (fOutT1 > 0.0f) && (fOutT1 <= 1.0f) ? fOutT1 : fOutT2;
				fT = fPrevT + ((fNextT - fPrevT) * fIntersect);		// interpolate between the bisections
				// Returns the first hit walking from the start, not the nearest to the sphere
				// center.
				return true;
			}

			// Next iteration
			vPrevPt = vNextPt;
			fPrevT = fNextT;
		}

		return false;
	}


	[FyRequired]
	public Transform	m_EndPointA;
	public Transform	m_TangentA;
	public Transform	m_TangentB;
	[FyRequired]
	public Transform	m_EndPointB;

	public Vector2		m_ClipRadii;
	public ClipStyle	m_ClipStyleA;
	public ClipStyle	m_ClipStyleB;


	// PROTECTED

	// Variable ////////////////////
	protected static readonly int c_nValidControlPoints =	0x1;		// for backwards-compatibility, see RefreshControlPoints() for more details
	protected static readonly int c_nValidFactors =			0x2;		// for m_vA... etc, see RefreshFactors() for more details
	protected static readonly int c_nValidBounds =			0x4;		// for maximising calculations, not automatically validated
	protected static readonly int c_nValidLength =			0x8;		// for maximising calculations, not automatically validated

	protected Route				m_eRoute				= Route.INVALID;	// stores calculate route method for faster evaluation... set by SetControlPoints()
	protected Vector3			m_vOr1, m_vOr2, m_vOr3, m_vOr4;				// original parameters given by SetControlPoints(), for clipping purposes
	protected Vector3 			m_vPt1, m_vPt2, m_vPt3, m_vPt4;				// clipped parameters given by SetControlPoints(), processed during RefreshControlPoints(), used in all evaluation

	protected Vector2			m_vCachedClipRadii;							// version of the clip radii used last by RefreshControlPoints(), for preventing unnecessary recalculations
	protected ClipStyle			m_eCachedClipStyleA;						// version of the clip Style A used last by RefreshControlPoints(), for preventing unnecessary recalculations
	protected ClipStyle			m_eCachedClipStyleB;						// version of the clip Style B used last by RefreshControlPoints(), for preventing unnecessary recalculations

	protected Vector3			m_vA, m_vB, m_vC, m_vD;						// factors of point-generating formula for (m_PtA...m_PtD)
	protected Bounds			m_vBounds;									// bounds of the path
	protected float				m_fLength = 0.0f;							// length of the path
	protected int				m_nValidFlags = 0x0;						// flags used by validation stages to determine when expensive processes (acquaring points, generating factors, etc) are recalculated


	// Functions ///////////////////
	protected int GetStandardDivisions()
	{
		// Make assumptions of fidelity, based on current calculation method
		if (m_eRoute == Route.CUBIC)
			return 32;
		else if (m_eRoute == Route.QUADRATIC)
			return 16;
		else if (m_eRoute == Route.LINEAR)
			return 1;
		else return 0;
	}

	protected bool SetControlPoints(Transform hT1, Transform hT2, Transform hT3, Transform hT4)
	{
		Vector3 t1 = (hT1 != null) ? hT1.position : Vector3.zero;
		Vector3 t2 = t1;
		Vector3 t3 = t1;
		Vector3 t4 = t1;

		if (hT4 != null)	t3 = t4 = hT4.position;
		if (hT2 != null)	t2 = hT2.position;
		if (hT3 != null)	t3 = hT3.position;

		// With only one handle, both inner points share it, and the route below becomes QUADRATIC.
		if (hT2 == null)	t2 = t3;
		else if (hT3 == null)	t3 = t2;

		Route eRoute = Route.INVALID;

		if ((hT1 == null) || (hT4 == null))
			eRoute = Route.INVALID;
		else if ((hT2 == null) && (hT3 == null))
			eRoute = Route.LINEAR;
		else if ((hT2 == null) || (hT3 == null))
			eRoute = Route.QUADRATIC;
		else
			eRoute = Route.CUBIC;

		return SetControlPoints(t1, t2, t3, t4, eRoute);
	}

	protected bool SetControlPoints(Vector3 vPt1, Vector3 vPt2, Vector3 vPt3, Vector3 vPt4, Route eRoute)
	{
		// When nothing changed, this returns false and leaves the valid flags and every cache
		// untouched.
		if ((m_vOr1          == vPt1)       &&	(m_vOr2            == vPt2) &&
		    (m_vOr3     == vPt3)       &&	(m_vOr4       == vPt4) &&
			 eRoute                    == m_eRoute &&
			 m_ClipRadii               == m_vCachedClipRadii &&
			 m_ClipStyleA              == m_eCachedClipStyleA &&
			 m_ClipStyleB              == m_eCachedClipStyleB)
				return false;

		m_vOr1 = m_vPt1 = vPt1;
		m_vOr2 = m_vPt2 = vPt2;
		m_vOr3 = m_vPt3 = vPt3;
		m_vOr4 = m_vPt4 = vPt4;

		// Align control points
		if (eRoute == Route.LINEAR)
		{
			// Placing both handles at the thirds of the line turns the straight segment into a
			// cubic that moves at a constant rate along t.
			m_vPt2 = vPt1 + (vPt4 - vPt1) * 0.33333334f;
			m_vPt3 = vPt4 + (vPt1 - vPt4) * 0.33333334f;
		}
		else if (eRoute == Route.QUADRATIC)
		{
			// Degree elevation: a quadratic with one control point equals a cubic whose handles
			// lie 2/3 of the way from each end toward it.
			m_vPt2 = vPt1 + (vPt2 - vPt1) * 0.66666669f;
			m_vPt3 = vPt4 + (vPt2 - vPt4) * 0.66666669f;
		}

		// Caches are stored before clipping. IntersectsSphere calls GetPoint, which calls
		// RefreshControlPoints with the flags cleared, and these match values make that nested
		// SetControlPoints return early instead of recursing.
		m_eRoute				= eRoute;
		m_vCachedClipRadii 		= m_ClipRadii;
		m_eCachedClipStyleA 	= m_ClipStyleA;
		m_eCachedClipStyleB 	= m_ClipStyleB;
		m_nValidFlags = 0; // invalidate

		// Clip Intersections
		if (m_ClipRadii != Vector2.zero)
		{
			if (m_ClipStyleA == ClipStyle.REFLECT)
			{
				// A linear route has no handle, so the end is moved toward the opposite end.
				Vector3 vToward = (m_eRoute != Route.LINEAR) ? m_vPt2 : m_vPt4;
				// A zero radius leaves the point in place. A radius longer than the segment pushes
				// the end past its target.
				m_vPt1 += (vToward - m_vPt1).normalized * m_ClipRadii.x;
			}
			if (m_ClipStyleB == ClipStyle.REFLECT)
			{
				Vector3 vToward = (m_eRoute != Route.LINEAR) ? m_vPt3 : m_vPt1;
				m_vPt4 += (vToward - m_vPt4).normalized * m_ClipRadii.y;
			}

			bool bClipOccurred = false;
			float fClipT1 = 0.0f;
			// Defaults cover the whole curve, so an end that does not clip keeps its original end.
			float fClipT2 = 1.0f;
			if (m_ClipStyleA == ClipStyle.INTERSECT)
				bClipOccurred |= IntersectsSphere(ref fClipT1, m_vPt1, m_ClipRadii.x);

			if (m_ClipStyleB == ClipStyle.INTERSECT)
				bClipOccurred |= IntersectsSphere(ref fClipT2, m_vPt4, m_ClipRadii.y);

			if (bClipOccurred)
			{
				GetSlice(out m_vPt1, out m_vPt2, out m_vPt3, out m_vPt4, out m_eRoute, fClipT1, fClipT2);
				m_nValidFlags = 0; // the factors were built from the unclipped curve
			}
		}

		return true;
	}

	protected void RefreshControlPoints() // initialises points and ensures they're valid
	{
		// Don't refresh controls if our flag is valid
		// * For backwards-compatibility *
		// This function was ran on nearly every transaction, and caused tons of slowdown.
		// By flagging with c_nValidControlPoints, the situation is avoided, but without
		// abstract functionality being compromised with wholesale changes.
		if ((m_nValidFlags & c_nValidControlPoints) != 0)
			return; // if the flag is valid, cancel this operation

		SetControlPoints(m_EndPointA, m_TangentA, m_TangentB, m_EndPointB);
		m_nValidFlags |= c_nValidControlPoints;
	}

	protected void RefreshFactors()				// refreshes our factors
	{
		// Don't refresh factors if our flag is valid
		// * For backwards-compatibility *
		// Same reason as c_nValidControlPoints
		if ((m_nValidFlags & c_nValidFactors) != 0)
			return; // if the flag is valid, cancel this operation

		// Generate formula constants
		m_vA = -m_vPt1 + 3.0f * m_vPt2 - 3.0f * m_vPt3 + m_vPt4;
		m_vB =  3.0f * m_vPt1 - 6.0f * m_vPt2 + 3.0f * m_vPt3;
		m_vC = -3.0f * m_vPt1 + 3.0f * m_vPt2;
		m_vD =         m_vPt1;

		m_nValidFlags |= c_nValidFactors;
	}

	protected void Start()
	{
	}

	protected void Reset()
	{
		// Defaults the start of the path to this object.
		m_EndPointA = transform;
	}

	protected void OnValidate()
	{
		// Ignore assert checking during prefab edit session, to avoid spam error pop-ups.
		if (gameObject.scene.rootCount == 0)
			return;

		// Negative radii would move REFLECT ends outward, so they are clamped to zero.
		if (m_ClipRadii.x < 0.0f) 	m_ClipRadii.x = 0.0f;
		if (m_ClipRadii.y < 0.0f) 	m_ClipRadii.y = 0.0f;

		// Keeps a lone handle in m_TangentA, so one handle always sits in the same field.
		if (m_TangentA == null && m_TangentB != null)
		{
			m_TangentA = m_TangentB;
			m_TangentB = null;
		}

		SetControlPoints(m_EndPointA, m_TangentA, m_TangentB, m_EndPointB);
	}
}
