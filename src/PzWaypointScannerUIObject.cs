/*
 * Drives one on-screen marker for a world position: Begin starts a sequence that plays the entry
 * and looping animations, places and scales the marker each frame, plays the exit animation after
 * the set time or when a stop event fires, and ends once the exit stops playing. IsOccupied is
 * true for that span so callers can tell whether the marker is in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PzWaypointScannerUIObject : MonoBehaviour, IFyEventListener
{
    public bool IsOccupied { get; private set; }

    //---

    public RectTransform m_RootTransform;
    public float m_AnimationTime;
    public FySequence m_EntryAnimation;
    public FySequence m_LoopingSequence;
    public FySequence m_ExitAnimation;

    public Vector2 m_ScaleWithDistance;
    public AnimationCurve m_ScaleCurve;

    public FyEventAsset [] m_StopOnEvent;

    //---

    private bool m_RequestStop = false;

    //---

    public void OnEnable()
    {
        for (int i = 0; i < m_StopOnEvent.Length; ++i)
        {
            m_StopOnEvent[i].Register(this);
        }
    }

    public void OnDisable()
    {
        for (int i = 0; i < m_StopOnEvent.Length; ++i)
        {
            m_StopOnEvent[i].Deregister(this);
        }

        // Deactivating the GameObject ends the sequence coroutine, so the marker is freed here.
        if (!gameObject.activeInHierarchy)
        {
            IsOccupied = false;
            m_RequestStop = false;
        }
    }

    public void Begin(Vector3 vWorldTarget, float fDistance, Vector2 vCanvasSize, Vector2 vScreenOffset, Camera camera)
    {
        this.StartCoroutine(DoSequence(vWorldTarget, fDistance, vCanvasSize, vScreenOffset, camera));
    }

    private void Stop()
    {
        // Stop only flags a running sequence, so a stop event between sequences does not end the
        // next one early.
        if (IsOccupied)
        {
            m_RequestStop = true;
        }
    }

    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        Stop();
    }

    private IEnumerator DoSequence(Vector3 vWorldPosition, float fDistance, Vector2 vCanvasSize, Vector2 vScreenOffset, Camera camera)
    {
        IsOccupied = true;

        float fElapsed = 0.0f;

        //---

        m_EntryAnimation.Replay();
        m_LoopingSequence.Replay();

        bool bPlayedExit = false;

        //---

        while (fElapsed < m_AnimationTime || m_ExitAnimation.IsPlaying())
        {
            fElapsed += Time.deltaTime;

            //---

            UpdatePosition(vWorldPosition, fDistance, vCanvasSize, vScreenOffset, camera);

            //---

            if (m_RequestStop)
            {
                m_EntryAnimation.Stop();

                m_RequestStop = false;

                // Jumping to the end time makes the exit branch below run in this same frame.
                fElapsed = m_AnimationTime;
            }

            // The exit plays once; afterwards the loop keeps going only while it is still playing.
            if (fElapsed >= m_AnimationTime && !bPlayedExit)
            {
                m_ExitAnimation.Replay();

                bPlayedExit = true;
            }

            //---            

            yield return null;
        }

        IsOccupied = false;
    }

    private void UpdatePosition(Vector3 vWorldTarget, float fDistance, Vector2 vCanvasSize, Vector2 vScreenOffset, Camera camera)
    {
        Vector3 vCameraPosition = camera.transform.position;
        Vector3 vTarget = camera.WorldToViewportPoint(vWorldTarget);
        // A target behind the camera has viewport z at or below zero, and the marker is moved far
        // off the canvas.
        if (vTarget.z <= 0.0f)
        {
            m_RootTransform.anchoredPosition = new Vector2(10000.0f, 10000.0f);
        }
        else
        {
            // Example: viewport (0.5, 0.5) on a 1920 by 1080 canvas with offset (960, 540) gives
            // (0, 0).
            m_RootTransform.anchoredPosition = new Vector2((vTarget.x * vCanvasSize.x), (vTarget.y * vCanvasSize.y)) - vScreenOffset;
        }

        // Example: with range (5, 50) a distance of 100 clamps to 50, maps to 1, and the scale is
        // the curve's value at 1; the distance is fixed at Begin.
        float fDistClamp = Mathf.Clamp(fDistance, m_ScaleWithDistance.x, m_ScaleWithDistance.y);
        fDistClamp = Mathf.InverseLerp(m_ScaleWithDistance.x, m_ScaleWithDistance.y, fDistClamp);
        m_RootTransform.localScale = m_ScaleCurve.Evaluate(fDistClamp) * Vector3.one;
    }
}
