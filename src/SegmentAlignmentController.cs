using UnityEngine;

/// <summary>
/// Controller that can check if alignment segments are oriented correctly or not.
/// Provides feedback on individual segments, and an optional event when all segments
/// are oriented correctly.
/// </summary>
public class SegmentAlignmentController : MonoBehaviour
{
    [Tooltip("Reference to transform that will be used for comparison, in order to check if segments are aligned correctly. The local up-axis of this transform is what will be used for comparison.")]
    [SerializeField]
    private Transform m_CompareTransform = null;

    [Tooltip("Reference for the event that will be triggered when the sword is assembled correctly.")]
    [SerializeField]
    private FyEventAsset m_OnSolvedEvent = null;

    private AlignmentSegment[] m_AllSegments = null;


    /// <summary>
    /// Gather reference to all the child segments.
    /// </summary>
    private void Start()
    {
        // Segments are gathered once in Start. Segments added or removed later are not picked up,
        // and CheckSolved before Start would fail on the null array.
        this.m_AllSegments = this.GetComponentsInChildren<AlignmentSegment>();
    }


    /// <summary>
    /// Check if all segments are oriented correctly. Send an event when all segments are correctly oriented.
    /// </summary>
    public void CheckSolved()
    {
        // Check if all segments are in a correct orientation
        bool isCorrectlyAssembled = true;
        // The loop does not stop at the first wrong segment, so every segment gets its solved
        // state refreshed on each check.
        for (int i = 0; i < this.m_AllSegments.Length; ++i)
        {
            bool isSolved = this.IsSegmentSolved(this.m_AllSegments[i]);
            this.m_AllSegments[i].SetSolvedState(isSolved);

            // If at least one segment is incorrectly oriented, the assembly is incorrect
            if (!isSolved)
            {
                isCorrectlyAssembled = false;
            }
        }

        // With no child segments the assembly counts as solved, and the event fires as soon as the
        // check runs.
        if (isCorrectlyAssembled)
        {
            // The event fires on every check that passes, not only on the first transition to
            // solved.
            if (this.m_OnSolvedEvent != null)
            {
                // If the assembly was correct, then call the OnSolved event if specified
                this.m_OnSolvedEvent.Invoke(this);
            }
        }
    }

    /// <summary>
    /// Determines if the specified segment is oriented correctly compared 
    /// to this controller's transform
    /// </summary>
    public bool IsSegmentSolved(AlignmentSegment segment)
    {
        // Not correct if the segment isn't oriented correctly
        return Vector3.Angle(this.m_CompareTransform.up, segment.CorrectFacingDirection) < 5.0f;
    }
}
