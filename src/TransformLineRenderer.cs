// ReSharper disable all
#pragma warning disable
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransformLineRenderer : MonoBehaviour, IFyInvoke {
    public enum UpdateMode
    {
        CONTINUOUS,     // update every Update()
        ONENABLE,       // update once when OnEnable() is called and never again
        MANUAL          // only update when manually set
    }

    [FyRequired]
    public LineRenderer m_LineRenderer;
    public UpdateMode m_Mode;
    public List<Transform> m_Transforms = new List<Transform>();

    /// <summary>
    /// Reused position buffer sized to m_Transforms.
    /// </summary>
    private Vector3[] m_Positions;


    void Reset()
    {
        m_LineRenderer = GetComponent<LineRenderer>();
    }

    void OnEnable()
    {
        // Resized here, so transforms added before enabling are counted.
        m_Positions = new Vector3[m_Transforms.Count];
        
        if (m_Mode == UpdateMode.ONENABLE)
            UpdateLineRenderer();
    }

    void Update()
    {
        if (m_Mode == UpdateMode.CONTINUOUS)
            UpdateLineRenderer();
    }

    public void AddTransform(Transform transform)
    {
        m_Transforms.Add(transform);
    }

    public void RemoveTransform(Transform transform)
    {
        m_Transforms.Remove(transform);
    }
    
    public void UpdateLineRenderer()
    {
        // Keeps the buffer matching the list after AddTransform or RemoveTransform.
        if (m_Transforms.Count != m_Positions.Length)
            Array.Resize(ref m_Positions, m_Transforms.Count);
        
        for (var i = 0; i < m_Transforms.Count; i++)
        {
            m_Positions[i] = m_Transforms[i].position;
        }

        // The count is set first so the line has exactly one vertex per transform, and an empty
        // list gives an empty line.
        m_LineRenderer.positionCount = m_Transforms.Count;
        m_LineRenderer.SetPositions(m_Positions);
    }

    /// <summary>
    /// Lets MANUAL mode be refreshed through an invoke, as well as by calling UpdateLineRenderer
    /// directly.
    /// </summary>
    public void OnInvoke(Component hFrom)
    {
        UpdateLineRenderer();
    }
}
