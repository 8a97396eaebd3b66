/*
 * Broadcasts an event to registered listeners, optionally gated by a boolean asset. Before
 * listeners run, it records the triggering component in a component asset. Registrations and
 * removals made during a broadcast are queued and applied once it finishes, so the listener set is
 * not modified while it is being enumerated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewEvent", menuName = "Weldalia/Event", order = 1120)]
public class FyEventAsset : ScriptableObject, IFyInvoke
{
    public FyBooleanAsset m_Condition = null;
    public FyComponentAsset m_TriggeredBy = null;

    [FyExecute("TestEvent")]
    public bool _TestEvent;

    [NonSerialized]
    private HashSet<IFyEventListener> m_aEvents = new HashSet<IFyEventListener>();

    private bool m_bTriggering = false;
    private Dictionary<IFyEventListener, bool> m_aAddRemoveEvents = new Dictionary<IFyEventListener, bool>();
    
    void IFyInvoke.OnInvoke(Component hFrom)
    {
        Invoke(hFrom);
    }

    public void Invoke(Component hTriggeredBy = null)
    {
        // A null condition means the event always fires; a false condition skips both the
        // broadcast and the TriggeredBy update.
        if (m_Condition != null && !m_Condition.Get())
        {
            return;
        }

        if (m_TriggeredBy != null)
        {
            m_TriggeredBy.Set(hTriggeredBy, true);
        }

        m_bTriggering = true;
        foreach(IFyEventListener el in m_aEvents)
        {
            el.OnEvent(this, hTriggeredBy);
        }
        m_bTriggering = false;

        // Queued changes apply after the loop; a listener both added and removed during one
        // broadcast ends in whichever state was requested last, because later calls overwrite its
        // entry.
        foreach (KeyValuePair<IFyEventListener, bool> hKeyValuePair in m_aAddRemoveEvents)
        {
            if (hKeyValuePair.Value == true)
            {
                m_aEvents.Add(hKeyValuePair.Key);
            }
            else
            {
                m_aEvents.Remove(hKeyValuePair.Key);
            }
        }
        m_aAddRemoveEvents.Clear();
    }

    public void Register(IFyEventListener el)
    {
        if (m_bTriggering)
        {
            if (!m_aAddRemoveEvents.ContainsKey(el))
            {
                m_aAddRemoveEvents.Add(el, true);
            }
            else
            {
                m_aAddRemoveEvents[el] = true;
            }
        }
        else
        {
            m_aEvents.Add(el);
        }
    }

    public void Deregister(IFyEventListener el)
    {
        if (m_bTriggering)
        {
            if (!m_aAddRemoveEvents.ContainsKey(el))
            {
                m_aAddRemoveEvents.Add(el, false);
            }
            else
            {
                m_aAddRemoveEvents[el] = false;
            }
        }
        else
        {
            m_aEvents.Remove(el);
        }
    }

    private void TestEvent()
    {
        // The inspector test hook fires only in play mode.
        if (Application.isPlaying)
        {
            Invoke(null);
        }
    }
}
