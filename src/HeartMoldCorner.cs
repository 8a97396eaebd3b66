/*
 * A corner piece that checks whether its controller transform's up axis lies within 10 degrees of
 * a reference up axis, writes the result to a shared boolean and to a feedback object, and can
 * slide itself along a path. CheckSolved runs on enable and whenever it is called from outside.
 * MoveCornerIntoPlace starts a coroutine that changes only the corner's position, never its
 * rotation.
 */
using System.Collections;
using UnityEngine;

public class HeartMoldCorner : MonoBehaviour
{
  [SerializeField]
  private Transform m_ControllerTransform;

  [SerializeField]
  private Transform m_CompareTransform;

  [SerializeField]
  private GameObject m_SolvedFeedback;

  [SerializeField]
  private FyPath m_AssemblePath;

  [SerializeField]
  private AnimationCurve m_MoveOnPathCurve;

  [SerializeField]
  private float m_MoveOnPathDuration;

  [SerializeField]
  private FyBooleanAsset m_CompletedAsset;

  private void OnEnable()
  {
    CheckSolved();
  }

  public void CheckSolved()
  {
    bool solved = false;
    if (Vector3.Angle(m_ControllerTransform.up, m_CompareTransform.up) < 10.0f)
    {
      solved = true;
    }
    m_CompletedAsset.Set(solved);
    m_SolvedFeedback.SetActive(solved);
  }

  public void MoveCornerIntoPlace()
  {
    StartCoroutine(MoveAlongPathCoroutine());
  }

  private IEnumerator MoveAlongPathCoroutine()
  {
    bool hasCurve = m_MoveOnPathCurve != null && m_MoveOnPathCurve.keys.Length > 1;

    var t = GetComponent<Transform>();

    float time = 0.0f;

    while (time <= m_MoveOnPathDuration)
    {
      // Elapsed time is normalised to the path's range; for example, with a duration of 2 and 0.5
      // seconds elapsed, the progress is 0.25.
      float progress = Mathf.Clamp01(time / m_MoveOnPathDuration);

      if (hasCurve)
      {
        // The curve is sampled with the normalised progress, so its time axis spans 0..1.
        progress = m_MoveOnPathCurve.Evaluate(progress);
      }

      t.position = m_AssemblePath.GetPoint(progress);

      time += Time.deltaTime;
      yield return null;
    }

    // The loop exits once the elapsed time passes the duration, and its last sample may fall short
    // of the end, so the position is snapped to the exact end of the path.
    t.position = m_AssemblePath.GetPoint(1.0f);
  }
}
