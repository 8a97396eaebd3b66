using UnityEngine;

/// <summary>
/// A single segment whose orientation is checked by a SegmentAlignmentController.
/// </summary>
public class AlignmentSegment : MonoBehaviour
{
    /// <summary>
    /// The up axis of this transform is the direction that gets compared, not its forward axis.
    /// </summary>
    [Tooltip("Reference to the transform that indicates when the segment is oriented correctly")]
    [SerializeField]
    private Transform m_CorrectFacingTransform = null;

    /// <summary>
    /// Leaving this empty makes SetSolvedState do nothing.
    /// </summary>
    [Tooltip("Reference to a boolean asset that can hold this segment's solved state. Can be null.")]
    [SerializeField]
    private FyBooleanAsset m_SolvedState = null;


    /// <summary>
    /// The direction this segment faces when it is oriented correctly.
    /// Falls back to world up when no reference transform is set.
    /// </summary>
    public Vector3 CorrectFacingDirection
    {
        get
        {
            if (this.m_CorrectFacingTransform != null)
            {
                return this.m_CorrectFacingTransform.up;
            }
            return Vector3.up;
        }
    }


    /// <summary>
    /// Stores the solved state in the boolean asset, if one is specified and the value changed.
    /// </summary>
    public void SetSolvedState(bool isSolved)
    {
        // The value is written only when it changes, so the repeated CheckSolved calls do not fire
        // change notifications on every check.
        if (this.m_SolvedState != null && this.m_SolvedState.Get() != isSolved)
        {
            this.m_SolvedState.Set(isSolved, true, null);
        }
    }
}
