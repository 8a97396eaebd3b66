/*
 * Math and geometry helpers for gameplay code. The instance methods measure angles, distances and
 * overlaps between Transforms and Colliders at their current poses; the static methods are
 * stateless float and vector routines. Advance and AdvanceScalar are the shared stepping
 * primitives: VelocityDampen builds on both, and the endcap routines use AdvanceScalar with
 * Time.deltaTime for spring-back. The nested QueuedAverage classes keep a fixed ring of recent
 * samples and return their mean, cached until the next sample arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class FyMath : MonoBehaviour
{
    public enum   Axis { RIGHT, UP, FORWARD }
    /// <summary>
    /// Selects the stepping rule used by VelocityDampen.
    /// </summary>
    public enum   DampenBehavior { LINEAR, SCALAR, TIMED }
    /// <summary>
    /// Range handling for EndcapKinematic and EndcapDynamic; in EndcapKinematic, CLAMP and REFLECT
    /// behave the same.
    /// </summary>
    public enum   EndcapBehavior { CLAMP, REFLECT, WRAP, SPRING }
    public enum   InputCalculationSpace { SCREEN, COLLISION, PROJECTION }
    /// <summary>
    /// Result of SegmentSphereIntersect: NONE for a miss, INSIDE when the whole segment is within
    /// the sphere, OVERLAP when it crosses the surface.
    /// </summary>
    public enum   Intersection { NONE, INSIDE, OVERLAP }





    //------------------------------------------------------------------------
    public float Angle( Transform hSource, Transform hTargetA, Transform hTargetB )
    {
        // Vector3.Angle is unsigned, so this is the angle at hSource between the directions to the
        // two targets, from 0 to 180 degrees.
        return Vector3.Angle( hTargetA.position - hSource.position, hTargetB.position - hSource.position );
    }

    //------------------------------------------------------------------------
    public float Angle( Transform hSource, Axis eSourceAxis, Transform hTarget )
    {
        // Any Axis value other than FORWARD or UP falls through to the right vector.
        Vector3 vAxis = eSourceAxis == Axis.FORWARD ? hSource.forward : eSourceAxis == Axis.UP ? hSource.up : hSource.right;
        return Vector3.Angle( vAxis, hTarget.position - hSource.position );
    }

    //------------------------------------------------------------------------
    public float Angle( Transform hSource, Axis eSourceAxis, Transform hTarget, Axis eTargetAxis )
    {
        Vector3 vAxisSource = eSourceAxis == Axis.FORWARD ? hSource.forward : eSourceAxis == Axis.UP ? hSource.up : hSource.right;
        Vector3 vAxisTarget = eTargetAxis == Axis.FORWARD ? hTarget.forward : eTargetAxis == Axis.UP ? hTarget.up : hTarget.right;
        // Compares the two chosen local axes directly; the positions play no part.
        return Vector3.Angle( vAxisSource, vAxisTarget );
    }

    //------------------------------------------------------------------------
    public float Distance( Transform hTransformA, Transform hTransformB)
    {
        return (hTransformA.position - hTransformB.position).magnitude;
    }

    //------------------------------------------------------------------------
    public float DistanceSqr( Transform hTransformA, Transform hTransformB )
    {
        return (hTransformA.position - hTransformB.position).sqrMagnitude;
    }

    //------------------------------------------------------------------------
    public bool CollidersOverlap( Collider hColliderA, Collider hColliderB ) 
    {
        Vector3 vDirection;
        float fLength;

        // Tests the colliders at their transforms' current poses; the separation direction and
        // depth are discarded, so only the overlap result is returned.
        return Physics.ComputePenetration( 
            hColliderA, hColliderA.transform.position, hColliderA.transform.rotation,
            hColliderB, hColliderB.transform.position, hColliderB.transform.rotation,
            out vDirection, out fLength );
    }

    //------------------------------------------------------------------------
    public void Interpolate( Transform hSource, Transform hTarget, float fPositionT, float fRotationT )
    {
        // unclamped lerp is performed since the position does not solely depend on when the next movement will occur
        hSource.position = Vector3.LerpUnclamped( hSource.position, hTarget.position, fPositionT );

        // With the unclamped forms, a t above 1 carries position and rotation past the target and
        // a negative t moves away from it; t = 0.5 lands halfway.
        hSource.rotation = Quaternion.SlerpUnclamped( hSource.rotation, hTarget.rotation, fRotationT );
    }



    //------------------------------------------------------------------------
    public static Vector2 EllipsePosition( float fAngle, float fRadiusX, float fRadiusY )
    {
        // The angle is in degrees from the +X axis, on an axis-aligned ellipse centred at the
        // origin; 90 degrees with radii 2 and 1 gives about (0, 1).
        return new Vector2( Mathf.Cos( fAngle * Mathf.Deg2Rad ) * fRadiusX,
                            Mathf.Sin( fAngle * Mathf.Deg2Rad ) * fRadiusY );
    }

    //------------------------------------------------------------------------
    public static float EllipsePerimeter( float fRadiusX, float fRadiusY )
    {
        // ramanujan's approximation
        float a = Mathf.Max( fRadiusX, fRadiusY );
        // Ordering the radii makes a the larger. h is ((a-b)/(a+b))^2, which is 0 for a circle, so
        // radii 1 and 1 give h = 0, lambda = 0 and a perimeter of 2π.
        float b = Mathf.Min( fRadiusX, fRadiusY );
        float h = ( ( a - b ) * ( a - b ) ) / ( ( a + b ) * ( a + b ) );
        // For radii 2 and 1: h = 1/9, lambda ≈ 0.028, and the perimeter is about π·3·1.028 ≈ 9.69.
        float lambda = 3 * h / ( 10 + Mathf.Sqrt( 4 - 3 * h ) );
        return Mathf.PI * ( a + b ) * ( 1 + lambda );
    }

    //------------------------------------------------------------------------
    public static float EllipsePerimeter( float fAngleA, float fAngleB, float fRadiusX, float fRadiusY, float fStepDegrees = 4f )
    {
        // dividing the angle into points is a more orthodox way
        float fPerimeter = 0f;

        // The span is cut into whole steps of fStepDegrees, truncated, with at least one step. For
        // example, 0 to 90 degrees at 4 gives 22 chords. A zero or reversed span gives a single
        // chord between the two end points.
        Int32 nUnits = (Int32)( ( fAngleB - fAngleA ) * ( 1f / fStepDegrees ) );
        nUnits = nUnits < 1 ? 1 : nUnits;
        
        Vector2 vPointA = EllipsePosition( fAngleA, fRadiusX, fRadiusY );
        for ( Int32 i = 1; i <= nUnits; ++i )
        {
            // Angles are spread evenly over the span, so the last point lands exactly on fAngleB.
            // The sum of chords slightly underestimates the arc, and less so with smaller steps.
            float fAngle = fAngleA + (fAngleB - fAngleA) * ( i / (float)nUnits );
            Vector2 vPointB = EllipsePosition( fAngle, fRadiusX, fRadiusY );
            fPerimeter += Vector2.Distance( vPointA, vPointB );
            vPointA = vPointB;
        }

        return fPerimeter;
    }

    //------------------------------------------------------------------------
    public static float   DistanceOverAcceleration( float fVelocity, float fAcceleration, float fT )
    {
        // Constant-acceleration displacement v·t + a·t²/2; velocity 2, acceleration 4 and time 1
        // give 4.
        return fVelocity * fT + 0.5f * fAcceleration * fT * fT;
    }

    //------------------------------------------------------------------------
    public static float  VelocityDampen( float fStartingVelocity, float fCurrentVelocity, DampenBehavior eBehavior, float fDampenAmount, float fTimeDelta )
    {
        // Velocities within 0.001 of zero return a factor of 0, which also keeps the final
        // division away from zero.
        if ( Mathf.Abs( fCurrentVelocity ) < 0.001f )
        {
            return 0f;
        }

        float fVelocity = fCurrentVelocity;

        // Returns a multiplier, not a velocity: the dampened value divided by the current one.
        // LINEAR with current 10, amount 5 and delta 0.1 steps to 9.5 and returns 0.95. SCALAR
        // moves the fraction amount·delta of the way to 0.
        switch ( eBehavior )
        {
        case DampenBehavior.LINEAR:
            Advance( ref fVelocity, 0f, fDampenAmount, fTimeDelta );
            break;
        case DampenBehavior.SCALAR:
            AdvanceScalar( ref fVelocity, 0f, fDampenAmount, fTimeDelta );
            break;
        case DampenBehavior.TIMED:
            // TIMED removes amount·delta of the starting velocity on each call: start 10, current
            // 10, amount 1 and delta 0.1 give 9, a factor of 0.9.
            fVelocity = ( fCurrentVelocity / fStartingVelocity - fDampenAmount * fTimeDelta ) * fStartingVelocity;
            break;
        default:
            // An unknown behavior leaves the velocity unchanged, so the factor returned is 1.
            Debug.LogError( "Invalid dampen behavior!" );
            break;
        }

        return fVelocity / fCurrentVelocity;
    }

    //------------------------------------------------------------------------

    public static bool  Advance( ref float fValue, float fTarget, float fSpeed, float fTimeDelta )
    {
        // Moves fValue by speed·delta toward fTarget without passing it; 0 toward 1 at speed 2 and
        // delta 0.1 gives 0.2. Returns false only when the value already equals the target.
        if ( fValue < fTarget )
        {
            fValue = Mathf.Min( fTarget, fValue + fSpeed * fTimeDelta );
            return true;
        }
        else if ( fValue > fTarget )
        {
            fValue = Mathf.Max( fTarget, fValue - fSpeed * fTimeDelta );
            return true;
        }

        return false;
    }

    //------------------------------------------------------------------------
    public static bool  AdvanceScalar( ref float fValue, float fTarget, float fSpeed, float fTimeDelta, float fLockThreshold = 0.01f )
    {
        if ( fValue < fTarget )
        {
            // Closes the fraction speed·delta of the remaining gap, so 0 toward 1 with speed 5 and
            // delta 0.1 gives 0.5. A fraction above 1 overshoots, and the lock below then snaps
            // any result inside or past the threshold band onto the target.
            fValue = fValue + (fTarget - fValue) * ( fSpeed * fTimeDelta );
            
            // lock on target
            if ( fValue >= fTarget - fLockThreshold )
            {
                fValue = fTarget;
            }

            return true;
        }
        else if ( fValue > fTarget )
        {
            // Mirror of the branch above for values above the target; once the value comes within
            // fLockThreshold of the target it ends exactly on it.
            fValue = fValue + (fTarget - fValue) * ( fSpeed * fTimeDelta );

            // lock on target
            if ( fValue <= fTarget + fLockThreshold )
            {
                fValue = fTarget;
            }

            return true;
        }

        // Returns true whenever the value started away from the target, even if this step did not
        // reach it.
        return false;
    }

    //------------------------------------------------------------------------
    public static void  EndcapKinematic( ref float fValue, float fTarget, float fMin, float fMax, EndcapBehavior eBehavior, float fTension, float fCorrectionSpeed )
    {
        if ( eBehavior == EndcapBehavior.CLAMP || eBehavior == EndcapBehavior.REFLECT )
        {
            // CLAMP and REFLECT are treated alike here: the value is replaced by the target
            // clamped into [fMin, fMax], discarding its previous value.
            fValue = Mathf.Clamp( fTarget, fMin, fMax );
        }
        else if ( eBehavior == EndcapBehavior.WRAP )
        {
            fValue = FyTypes.Wrap( fTarget, fMin, fMax );
        }
        else if ( eBehavior == EndcapBehavior.SPRING )
        {
            // first care for the target; his goal is to slowly come close to min and max on the spring's tension depending
            if ( fTarget < fMin )
            {
                // fTarget is a by-value copy, so this pull toward fMin by fTension (with delta
                // fixed at 1) stays local to the call and is not returned to the caller.
                AdvanceScalar( ref fTarget, fMin, fTension, 1f );

                // A value still below the pulled target eases up to it at fCorrectionSpeed per
                // Time.deltaTime; otherwise it jumps to the pulled target. For example, target -10
                // with fMin 0 and tension 0.5 pulls the target to -5.
                if ( fValue < fTarget )
                    AdvanceScalar( ref fValue, fTarget, fCorrectionSpeed, Time.deltaTime );
                else
                    fValue = fTarget;
            }
            else if ( fTarget > fMax )
            {
                AdvanceScalar( ref fTarget, fMax, fTension, 1f );

                if ( fValue > fTarget )
                    AdvanceScalar( ref fValue, fTarget, fCorrectionSpeed, Time.deltaTime );
                else
                    fValue = fTarget;
            }
            else
            {
                // Inside the range the spring has no effect and the value follows the target
                // exactly.
                fValue = fTarget;
            }
        }
    }

    //------------------------------------------------------------------------
    public static bool  EndcapDynamic( ref float fValue, ref float fVelocity, float fMin, float fMax, EndcapBehavior eBehavior, float fTension, float fCorrectionSpeed )
    {
        // Motion is judged from the velocity before the step, so a call that zeroes the velocity
        // at a bound still returns true.
        bool bMoving = fVelocity != 0f;

        // advance
        fValue = fValue + fVelocity * Time.deltaTime;

        // handle endcap conditions
        if ( eBehavior == EndcapBehavior.CLAMP )
        {
            // CLAMP stops the value at the bound and zeroes the velocity.
            if ( fValue < fMin )
            {
                fValue = fMin;
                fVelocity = 0f;
            }
            else if ( fValue > fMax )
            {
                fValue = fMax;
                fVelocity = 0f;
            }
        }
        else if ( eBehavior == EndcapBehavior.REFLECT )
        {
            if ( fValue < fMin )
            {
                fValue = fMin;
                // REFLECT flips the velocity and scales it by fTension, so -4 with tension 0.5
                // becomes 2. The position is set to the bound rather than reflected past it.
                fVelocity = -( fVelocity * fTension );
            }
            else if ( fValue > fMax )
            {
                fValue = fMax;
                fVelocity = -( fVelocity * fTension );
            }
        }
        else if ( eBehavior == EndcapBehavior.WRAP )
        {
            fValue = FyTypes.Wrap( fValue, fMin, fMax );
        }
        else if ( eBehavior == EndcapBehavior.SPRING )
        {
            if ( fValue < fMin )
            {
                // SPRING lets the value pass the range, then pulls it back toward the bound it
                // crossed while leaving the velocity untouched; the pull also counts as motion.
                bMoving |= AdvanceScalar( ref fValue, fMin, fCorrectionSpeed, Time.deltaTime );
            }
            else if ( fValue > fMax )
            {
                bMoving |= AdvanceScalar( ref fValue, fMax, fCorrectionSpeed, Time.deltaTime );
            }
        }

        return bMoving;
    }

    //------------------------------------------------------------------------
    public static bool  NotchTarget( ref float fTarget, float fValue, float fVelocity, float fMin, float fMax, int nNotches )
    {
        // Without notches no target is set and false is returned, leaving fTarget unchanged.
        if ( nNotches <= 0 )
            return false;

        // At or beyond either bound, the target is that bound.
        if ( fValue <= fMin )
        {
            fTarget = fMin;
            return true;
        }
        else if ( fValue >= fMax )
        {
            fTarget = fMax;
            return true;
        }

        // The range is split into nNotches equal divisions and the value is rounded to the nearest
        // division point; range 0..10 with 5 notches gives divisions of 2, so value 3.2 rounds to
        // 4.
        float fDivision = ( fMax - fMin ) / nNotches;
        float fNotch = Mathf.Round( ( fValue - fMin ) / fDivision );
        float fNotchValue = fMin + fNotch * fDivision;
        float fDistanceFromCurrentNotch = ( fValue - fNotchValue ) / fDivision;

        // get the next notch in order to counter friction
        if ( fDistanceFromCurrentNotch > 0.5f )
        {
            fNotchValue += fDivision;
        }

        // A velocity above half a division pushes the target one more notch in the direction of
        // travel; value 3.2 with velocity -1.5 ends at 2. The result is then clamped into the
        // range.
        if ( Mathf.Abs( fVelocity ) > fDivision * 0.5f )
        {
            fNotchValue += fVelocity > 0f ? fDivision : -fDivision;
        }

        fTarget = Mathf.Clamp( fNotchValue, fMin, fMax );
        return true;
    }

    //------------------------------------------------------------------------
    public static float  NotchTransition( out int nCurrentNotch, float fValue, float fMin, float fMax, int nNotches, AnimationCurve hNotchTransition )
    {
        // Out-of-range values and a non-positive notch count pass through unchanged, with notch 0.
        if ( nNotches <= 0 || fValue < fMin || fValue > fMax )
        {
            nCurrentNotch = 0;
            return fValue;
        }

        float fDivision = ( fMax - fMin ) / nNotches;
        // Floor picks the notch at or below the value, and the distance is the fraction into the
        // next division, from 0 up to just under 1. When fValue equals fMax, the notch index
        // equals nNotches.
        float fNotch = Mathf.Floor( ( fValue - fMin ) / fDivision );
        float fNotchValue = fMin + fNotch * fDivision;
        float fDistanceFromCurrentNotch = ( fValue - fNotchValue ) / fDivision;

        // With a curve, the result is the floor notch plus the curve's value at that fraction
        // times one division, so a curve rising from 0 to 1 moves smoothly between notches; the
        // reported notch stays the floor notch.
        nCurrentNotch = (int)fNotch;

        // return current full notch value if the notch transition animation curve is not set
        if ( hNotchTransition.length < 2 )
        {
            // Snapping rounds to the nearest notch: range 0..10, 5 notches and value 3.2 give
            // notch 1 at 2 with fraction 0.6, which moves up to notch 2 and returns 4.
            if ( fDistanceFromCurrentNotch > 0.5f && fDistanceFromCurrentNotch < 1f )
            {
                fNotchValue += fDivision;
                ++nCurrentNotch;
            }

            return fNotchValue;
        }


        // point of transition between notches
        return fNotchValue + hNotchTransition.Evaluate( fDistanceFromCurrentNotch ) * fDivision;
    }

    //------------------------------------------------------------------------
    public static float  SegmentPointDistanceSquared( Vector3 vSegmentA, Vector3 vSegmentB, Vector3 vPoint, out float fT )
    {
        //n = q - p
        Vector3 n = vSegmentB - vSegmentA;
        // t is the projection parameter on the segment's line, 0 at vSegmentA and 1 at vSegmentB,
        // clamped so the nearest point stays on the segment. Segment (0,0,0)-(2,0,0) with point
        // (1,1,0) gives t 0.5 and distance 1; point (3,0,0) clamps to t 1 and also gives 1.
        Vector3 pqOrigin = vPoint - vSegmentA;
        float NDotN = Vector3.Dot( n, n );

        // zero length segment
        if ( NDotN <= 0f )
        {
            // A zero-length segment reports t 0 and the squared distance to vSegmentA.
            fT = 0f;
            return pqOrigin.sqrMagnitude;
        }

        float t = Vector3.Dot( n, pqOrigin ) / NDotN;

        // clamp to vAlpha (0) <-> vBeta (1)
        fT = Mathf.Clamp( t, 0f, 1f );

        Vector3 vNearestPoint = vSegmentA + n * fT;
        return ( vPoint - vNearestPoint ).sqrMagnitude;
    }

    //------------------------------------------------------------------------
    public static float  SegmentRayDistanceSquared( Vector3 vSegmentA, Vector3 vSegmentB, Ray hRay, out float fTS, out float fTR )
    {
        //P = p1 + s * t
        //n = q - p
        //n1 = perpendicular distance vector between line and segment

        // Pn = [(p1 - A) • P] P - [(A - B) • P] P + (B - A)

        // slightly different to the one in the Textbook "Real Time Collision Detection" by Christer Ericson, in which P is normalized

        float fPVMinusA = Vector3.Dot( hRay.direction, vSegmentA - hRay.origin );
        // The ray is treated as a finite piece from its origin along vPlaneP, which is the
        // direction scaled by whichever endpoint projection has the larger magnitude. That
        // projection can be negative, so the piece can point behind the origin.
        float fPVMinusB = Vector3.Dot( hRay.direction, vSegmentB - hRay.origin );

        Vector3 vPlaneP = hRay.direction * ( Mathf.Abs( fPVMinusA ) > Mathf.Abs( fPVMinusB ) ? fPVMinusA : fPVMinusB );
        Vector3 vSegmentAB = vSegmentB - vSegmentA;

        Vector3 vPsMinusA = hRay.origin - vSegmentA;

        // closest points on both segments
        float fDotPP = Vector3.Dot( vPlaneP, vPlaneP );
        // The rest is a clamped closest-points search between two segments. fS over fSDenominator
        // parameterises the ray piece and fT over fTDenominator the segment, kept as numerator and
        // denominator until the end.
        float fDotPS = Vector3.Dot( vPlaneP, vSegmentAB );
        float fDotSS = Vector3.Dot( vSegmentAB, vSegmentAB );
        float fDotPM = Vector3.Dot( vPlaneP, vPsMinusA );
        float fDotSM = Vector3.Dot( vSegmentAB, vPsMinusA );

        float fDeterminant = fDotPP * fDotSS - fDotPS * fDotPS;
        float fS;
        float fSDenominator = fDeterminant;
        float fT;
        float fTDenominator = fDeterminant;

        // parallel
        if ( fDeterminant < Mathf.Epsilon )
        {
            // For a near-zero determinant, the ray piece is pinned at its origin and the origin is
            // projected onto the segment.
            fS = 0f;
            fSDenominator = 1f;
            fT = fDotSM;
            fTDenominator = fDotSS;
        }
        else
        {
            fS = fDotPS * fDotSM - fDotSS * fDotPM;
            fT = fDotPP * fDotSM - fDotPS * fDotPM;

            // The ray parameter is clamped to its piece first, and the segment parameter is then
            // recomputed for that end.
            if ( fS < 0f )
            {
                fS = 0f;
                fT = fDotSM;
                fTDenominator = fDotSS;
            }
            else if ( fS > fSDenominator )
            {
                fS = fSDenominator;
                fT = fDotSM + fDotPS;
                fTDenominator = fDotSS;
            }
        }

        // If the segment parameter falls off either end it is clamped, and the ray parameter is
        // recomputed for that segment end and clamped into the piece.
        if ( fT < 0f )
        {
            fT = 0f;

            if ( -fDotPM < 0f )
            {
                fS = 0f;
            }
            else if ( -fDotPM > fDotPP )
            {
                fS = fSDenominator;
            }
            else
            {
                fS = -fDotPM;
                fSDenominator = fDotPP;
            }
        }
        else if ( fT > fTDenominator )
        {
            fT = fTDenominator;

            if ( -fDotPM + fDotPS < 0f )
            {
                fS = 0f;
            }
            else if ( -fDotPM + fDotPS > fDotPP )
            {
                fS = fSDenominator;
            }
            else
            {
                fS = -fDotPM + fDotPS;
                fSDenominator = fDotPP;
            }
        }

        // Numerators within epsilon of zero report 0. fTS is the fraction along the segment; fTR
        // is the fraction along vPlaneP, not a distance along the ray.
        fTS = ( Mathf.Abs( fT ) < Mathf.Epsilon ? 0f : fT / fTDenominator );
        fTR = ( Mathf.Abs( fS ) < Mathf.Epsilon ? 0f : fS / fSDenominator );

        // This is the squared distance between origin + vPlaneP·fTR on the ray piece and A +
        // AB·fTS on the segment.
        return (vPsMinusA + vPlaneP * fTR - vSegmentAB * fTS).sqrMagnitude;
    }

    //------------------------------------------------------------------------
    public static float  RayPointDistanceSquared( Ray hRay, Vector3 vPoint )
    {
        // Unity normalises a Ray's direction, so the cross product's length is the perpendicular
        // distance to the ray's infinite line, and points behind the origin count too. For a ray
        // from the origin along +X, both (5,3,0) and (-5,3,0) give 9.
        return Vector3.Cross( hRay.direction, vPoint - hRay.origin ).sqrMagnitude;
    }

    //------------------------------------------------------------------------
    public static float  RayRayDistanceSquared( Ray hRayA, Ray hRayB )
    {
        Vector3 vDirectionA = hRayA.direction;
        Vector3 vDirectionB = hRayB.direction;
        // Finds the closest points between the two infinite lines through the rays; the parameters
        // are not clamped, so points behind either origin count.
        Vector3 w0 = hRayA.origin - hRayB.origin;
        float fDotAA = Vector3.Dot( vDirectionA, vDirectionA );
        float fDotAB = Vector3.Dot( vDirectionA, vDirectionB );
        float fDotBB = Vector3.Dot( vDirectionB, vDirectionB );
        float fDotAW = Vector3.Dot( vDirectionA, w0 );
        float fDotBW = Vector3.Dot( vDirectionB, w0 );

        float fDeterminant = fDotAA * fDotBB - fDotAB * fDotAB;

        float fSA;
        float fTB;

        // parallel
        if ( fDeterminant < Mathf.Epsilon )
        {
            // Near-parallel lines fix line A at its origin and project onto line B, dividing by
            // whichever of the two dot products is larger.
            fSA = 0f;
            fTB = fDotAB > fDotBB ? fDotAW / fDotAB : fDotBW / fDotBB;
        }
        else
        {
            fSA = ( fDotAB * fDotBW - fDotBB * fDotAW ) / fDeterminant;
            fTB = ( fDotAA * fDotBW - fDotAB * fDotAW ) / fDeterminant;
        }

        return ( w0 + vDirectionA * fSA - vDirectionB * fTB ).sqrMagnitude;
    }

    //------------------------------------------------------------------------
    public static Intersection  SegmentSphereIntersect( Vector3 vSegmentA, Vector3 vSegmentB, Vector3 vPoint, float fRadius, out float fT1, out float fT2 )
    {
        Vector3 vSegmentAB = vSegmentB - vSegmentA;
        Vector3 vPAMinusO = vPoint - vSegmentA; // point vector minus line origin

        // The sphere centre is projected onto the segment's infinite line as a parameter, 0 at
        // vSegmentA and 1 at vSegmentB.
        float fProjectedPointDistanceFromOrigin = Vector3.Dot( vPAMinusO, vSegmentAB ) / Vector3.Dot( vSegmentAB, vSegmentAB );
        Vector3 vProjectedPointToLine = vSegmentA + vSegmentAB * fProjectedPointDistanceFromOrigin;

        // squared distance from projected point to p
        float fDistanceSquared = ( vProjectedPointToLine - vPoint ).sqrMagnitude;

        // squared radius
        float fRadiusSquared = fRadius * fRadius;

        // if intersects
        if ( fDistanceSquared < fRadiusSquared )
        {
            // Half the chord length, in segment-parameter units, gives the entry and exit
            // parameters. Segment (0,0,0)-(10,0,0) with centre (5,0,0) and radius 2 gives
            // projection 0.5, half-chord 0.2, t1 0.3 and t2 0.7, an OVERLAP.
            float fRelativeDistance = Mathf.Sqrt( fRadiusSquared - fDistanceSquared ) / vSegmentAB.magnitude;

            fT1 = fProjectedPointDistanceFromOrigin - fRelativeDistance;
            fT2 = fProjectedPointDistanceFromOrigin + fRelativeDistance;

            // false if both points are before the origin
            if ( fT1 >= 1f || fT2 < 0f )
            {
                // NONE here means the chord lies wholly at or past the segment end (t1 at or above
                // 1) or wholly before its start (t2 below 0); t1 and t2 keep their unclamped
                // values.
                return Intersection.NONE;
            }
            // if the exit point is after the line's end
            else if ( fT1 <= 0f && fT2 > 1f )
            {
                // INSIDE means both segment ends lie within the sphere.
                return Intersection.INSIDE;
            }
        }
        else
        {
            // A miss, or a tangent touch where the squared distance equals the squared radius,
            // reports NONE with both parameters set to 0.
            fT1 = fT2 = 0f;
            return Intersection.NONE;
        }

        return Intersection.OVERLAP;    
    }

    //------------------------------------------------------------------------
    public static int[]  IndexSetUnique( int nMinInclusive, int nMaxExclusive, int nCount )
    {
        // The range must hold at least nCount values, or an error is logged and null returned;
        // taking the absolute difference lets reversed bounds pass the check.
        if ( Math.Abs( nMaxExclusive - nMinInclusive ) < nCount )
        {
            Debug.LogError( "Invalid number of possible indices for a random set of size " + nCount );
            return null;
        }

        // use a hashset to keep indices unique
        HashSet<int>  indices = new HashSet<int>();

        // Rejection sampling: draws from [min, max) are kept only when new, and the loop runs
        // until nCount distinct values exist. More draws are needed as nCount nears the range
        // size.
        while( indices.Count < nCount )
        {
            int nIndex = Random.Range( nMinInclusive, nMaxExclusive );

            if ( indices.Contains( nIndex ) == false )
            {
                indices.Add( nIndex );
            }
        }

        // copy the index set to an array so that it may be sorted by a client or something
        Int32[] indexArray = new Int32[nCount];
        // The array follows the HashSet's enumeration order, which is unspecified rather than
        // sorted.
        indices.CopyTo( indexArray );

        return indexArray;
    }

    //------------------------------------------------------------------------

    public abstract class QueuedAverage<T>
    {
        /// <summary>
        /// Ring buffer of samples. The mean is always taken over every slot, so unfilled slots
        /// count as default values.
        /// </summary>
        protected T[]                 m_aQueue;
        /// <summary>
        /// Next slot to write; it wraps to 0 after the last slot.
        /// </summary>
        private uint                  m_nIndex;

        /// <summary>
        /// The last computed mean, valid while m_bCached is true.
        /// </summary>
        protected T                   m_iCache;
        protected bool                m_bCached;

        public abstract T   Get();

        public QueuedAverage()
        {
            // Four slots by default; the nested subclasses define only parameterless constructors,
            // so they always use four.
            m_aQueue = new T[4];
        }

        public QueuedAverage( uint nCount )
        {
            m_aQueue = new T[nCount];
        }

        public T  Clear()
        {
            // Zeroes the samples and the cache and marks the cache valid, since the mean of
            // default values is the default. The write position is left where it was.
            m_iCache  = default(T);
            m_bCached = true;

            for ( Int32 i = 0; i < m_aQueue.Length; ++i )
            {
                m_aQueue[i] = default(T);
            }

            return default(T);
        }

        public void  Apply( T tNewValue )
        {
            // Each sample marks the cached mean stale and, once the ring is full, overwrites the
            // oldest slot.
            m_bCached = false;

            m_aQueue[m_nIndex++] = tNewValue;

            if ( m_nIndex >= m_aQueue.Length )
            {
                m_nIndex = 0;
            }
        }

        public T  ApplyAndGet( T tNewValue )
        {
            // Get recomputes the mean here, since Apply has just invalidated it.
            Apply( tNewValue );
            return Get();
        }
    }

    //------------------------------------------------------------------------
    public class QueuedAverageFloat : QueuedAverage<float>
    {
        public QueuedAverageFloat() {}

        public override float  Get()
        {
            // The mean is recomputed only after an Apply. With four slots, one Apply of 8 on a
            // cleared queue gives 2, and four such Applies give 8.
            if ( m_bCached == false )
            {
                float    fSum = 0f;

                for ( Int32 i = 0; i < m_aQueue.Length; ++i )
                {
                    fSum += m_aQueue[i];
                }

                m_iCache = fSum / m_aQueue.Length;
                m_bCached = true;
            }

            return m_iCache;
        }
    }

    //------------------------------------------------------------------------
    public class QueuedAverageVector2 : QueuedAverage<Vector2>
    {
        public QueuedAverageVector2() {}

        public override Vector2  Get()
        {
            if ( m_bCached == false )
            {
                // Same caching and averaging as the float version, applied per component.
                Vector2    vSum = Vector2.zero;

                for ( Int32 i = 0; i < m_aQueue.Length; ++i )
                {
                    vSum += m_aQueue[i];
                }

                m_iCache = vSum / m_aQueue.Length;
                m_bCached = true;
            }

            return m_iCache;
        }
    }

    //------------------------------------------------------------------------
    public class QueuedAverageVector3 : QueuedAverage<Vector3>
    {
        public QueuedAverageVector3() {}

        public override Vector3  Get()
        {
            if ( m_bCached == false )
            {
                // Same scheme for Vector3; unfilled slots pull the mean toward zero.
                Vector3    vSum = Vector3.zero;

                for ( Int32 i = 0; i < m_aQueue.Length; ++i )
                {
                    vSum += m_aQueue[i];
                }

                m_iCache = vSum / m_aQueue.Length;
                m_bCached = true;
            }

            return m_iCache;
        }
    }
}
