/*
 * Drives one tutorial step under a parent TutorialMaster, whose hint system, UI and AI actions it
 * shares. Its listed objects and optional reticle start hidden in Awake. The first OnInvoke begins
 * the step: it sets the override hint, forces an AI update and shows the objects. On completion
 * the step clears the hint, closes the AI box, hides the objects and fires m_EventOnComplete if
 * one is set.
 */
using UnityEngine;

namespace PrisonTutorial
{
    public class TutorialStep : MonoBehaviour, IFyInvoke
    {
        public FyStringKeyValueAsset m_MainHintAsset;
        public FyEvent m_EventOnComplete;

        private TutorialMaster m_TutMaster;
        private PzHintSystemAsset m_HintSystemAsset;

        public System.Collections.Generic.List<GameObject> m_ObjectsToEnable;

        public FyGameObjectAsset m_ReticleObject;

        [FyToggle]
        public bool m_ForceCloseOnComplete;

        private bool m_AlreadyStarted;

        private void Awake()
        {
            // Requires a TutorialMaster on this object or a parent, since every later call goes
            // through it.
            m_TutMaster = GetComponentInParent<TutorialMaster>();
            m_HintSystemAsset = m_TutMaster.m_HintSystemAsset;

            SetObjects(false);
        }

        private void SetObjects(bool status)
        {
            // Clears the master's UI on both show and hide, so only the current step's UI remains.
            m_TutMaster.ClearUI();
            foreach (var obj in m_ObjectsToEnable)
            {
                obj.SetActive(status);
            }

            if (m_ReticleObject != null)
            {
                // Points the shared world-position marker at the reticle object before toggling
                // it.
                m_TutMaster.m_UIWorldPosition.m_ObjectInWorldSpace = m_ReticleObject.Get();
                m_TutMaster.m_UIWorldPosition.gameObject.SetActive(status);
            }
        }

        public virtual void BeginTutorialStep()
        {
            m_HintSystemAsset.SetOverrideHint(m_MainHintAsset);

            m_TutMaster.m_AIForceUpdate.Invoke(null);

            SetObjects(true);
        }

        public virtual void TutorialStepCompleted()
        {
            m_HintSystemAsset.ClearOverrideHint();
            m_TutMaster.m_AIForceClose.Invoke(null);
            SetObjects(false);

            // The completion event fires only when it has a value assigned.
            if (m_EventOnComplete.m_Value != null)
            {
                m_EventOnComplete.Invoke(null);
            }
        }

        public void OnInvoke(Component hFrom)
        {
            // A step begins at most once, however many times it is invoked.
            if (!m_AlreadyStarted)
            {
                m_AlreadyStarted = true;
                BeginTutorialStep();
            }
        }
    }
}
