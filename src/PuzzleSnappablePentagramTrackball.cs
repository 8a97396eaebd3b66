/*
 * Snaps a rotatable ball to discrete positions. Twelve reference directions, two poles and two
 * rings of five, stand for pentagon faces. A snap picks the face nearest the parent's up and
 * computes the rotation that brings that face up and then turns about up to the nearest of ten
 * notches. It publishes the face index and notch to shared integer assets, then slerps to the
 * target at m_SnapSpeed degrees per second. StopSnapCoroutine cancels a snap in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleSnappablePentagramTrackball : MonoBehaviour
{
    public FyEvent OnSnapFinished;

    public FyIntegerAsset currentPentagonIndex;
    public FyIntegerAsset currentTrackballNotch;

    List<Vector3> NotchList = new List<Vector3>();

    public float m_SnapSpeed = 10f;

    //angle offset for each pentagon
    int[] hardcodedOffsets = new int[12]{0,0,-16,8,-8,16,8,-16,0,16,-8,0};

    void Awake()
    {
        CreateNotches();
    }

    void CreateNotches()
    {
        NotchList = new List<Vector3>();

        //north pole
        NotchList.Add(new Vector3(0, 1, 0));

        // Upper ring of five directions, 72° apart at height 0.5. They are not unit length, which
        // Vector3.Angle ignores.
        for (int i = 0; i < 5; i++)
        {
            NotchList.Add(new Vector3(Mathf.Sin(Mathf.Deg2Rad*i*360/5), 0.5f, Mathf.Cos(Mathf.Deg2Rad * i * 360f / 5)));
        }

        float angletoadd = 36f;
        // The lower ring is offset by 36°, so each of its directions falls between two upper ones.
        for (int i = 0; i < 5; i++)
        {
            NotchList.Add(new Vector3(Mathf.Sin(Mathf.Deg2Rad * i * 360 / 5 + angletoadd * Mathf.Deg2Rad),
                                    -0.5f,
                                    Mathf.Cos(Mathf.Deg2Rad * i * 360f / 5 + angletoadd * Mathf.Deg2Rad)));
        }

        //south pole
        NotchList.Add(new Vector3(0, -1, 0));
    }

    public void StopSnapCoroutine()
    {
        StopAllCoroutines();
    }

    public void SnaptoNotch()
    {
        StartCoroutine(SnapToNotchCO());
    }

    IEnumerator SnapToNotchCO()
    {
        int index = ReturnClosestIndex();

        //this will align the closest pentagon with the up axis, as the first step to snap to the right notch

        Vector3 VUP = transform.parent.rotation * Vector3.up;

        float targetangle = Vector3.Angle((transform.rotation * NotchList[index]), VUP);

        Vector3 rotAxis = Vector3.Cross(VUP, transform.rotation * NotchList[index]);

        Quaternion initialRot = transform.rotation;
        Quaternion deltaQuat = Quaternion.AngleAxis(targetangle, rotAxis);
        // Temporarily applies the up-aligned rotation so the notch heading below is measured in
        // it. The original rotation is restored before the animation starts.
        Quaternion targetQuat = Quaternion.Inverse(deltaQuat) * transform.rotation;
        transform.rotation = targetQuat;

        //the target rotation for the second NOTCH SNAP is calculated
        Vector3 horizAxis = transform.rotation * Quaternion.Euler(90, 0, 0)*NotchList[index];
        // Atan2 in degrees plus 180 gives a heading in 0..360.
        float currentAngle = Mathf.Atan2(horizAxis.z, horizAxis.x) * Mathf.Rad2Deg + 180;
        // Rounds to the nearest notch centre at 18 + 36k degrees. For example, 100 gives 82 / 36 =
        // 2.28, which rounds to 2, so the target is 90 and angletosnap is 10.
        float targetAngleToSnap = Mathf.Round((currentAngle - 18) / 36f) * 360 / 10f + 18;

        float angletosnap = currentAngle - targetAngleToSnap;

        //set values for the puzzle
        currentPentagonIndex.SetValue(index);
        // The stored notch is that same rounded k, for example 2 for a heading of 100.
        currentTrackballNotch.SetValue(Mathf.RoundToInt((currentAngle - 18) / 36));

        angletosnap = angletosnap + hardcodedOffsets[index];

        Quaternion deltaQuatHoriz = Quaternion.AngleAxis(-angletosnap, VUP);
        Quaternion targetQuatHoriz = Quaternion.Inverse(deltaQuatHoriz) * transform.rotation;
        transform.rotation = initialRot;

        float t = 0;
        // The duration in seconds is the total angle divided by m_SnapSpeed, so 30° at 10 takes 3
        // s.
        float lerpTime = Quaternion.Angle(initialRot, targetQuatHoriz) / m_SnapSpeed;

        while (t < lerpTime)
        {
            yield return 0;
            t += Time.deltaTime;
            // SmoothStep eases the slerp in and out. The assignment after the loop lands exactly
            // on the target.
            transform.rotation = Quaternion.Slerp(initialRot, targetQuatHoriz,
                 Mathf.SmoothStep(0f, 1f, t / lerpTime));
        }

        transform.rotation = targetQuatHoriz;

        //only invoke snap when the handle actually moved
        if (lerpTime > 0)
        {
            OnSnapFinished.Invoke(this);
        }
    }

    /// <summary>
    /// Linear search for the reference direction with the smallest angle to the parent's up. Ties
    /// keep the lower index.
    /// </summary>
    int ReturnClosestIndex()
    {
        int index = 0;
        float minAngle = float.MaxValue;

        Vector3 VUP = transform.parent.rotation * Vector3.up;

        for (int i = 0; i < NotchList.Count; i++)
        {
            //get the angle between the notch and VUP
            float testAngle = Vector3.Angle((transform.rotation * NotchList[i]), VUP);

            if (testAngle < minAngle)
            {
                minAngle = testAngle;
                index = i;
            }
        }
        return index;
    }
}
