/*
 * Fires either an inline UnityEvent or a shared FyEventAsset, as m_UseValue selects. Only the
 * asset path receives the triggering component.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyEvent
{
    public FyEventAsset         m_Asset;
    public UnityEvent           m_Value;
    public bool                 m_UseValue;

    public                      void Invoke(Component hTriggeredBy = null)
    {
        if (m_UseValue)
            m_Value.Invoke();
        else
        {
            // With no asset assigned, the call does nothing.
            if (m_Asset == null)
                return;

            m_Asset.Invoke(hTriggeredBy);
        }
    }
}
