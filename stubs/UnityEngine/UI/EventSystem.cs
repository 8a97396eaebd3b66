// Stand-in for Unity's EventSystems: UIBehaviour, the current EventSystem and its selection (select / deselect handlers told), event data.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public GameObject selectedObject
		{
			get { return m_EventSystem.currentSelectedGameObject; }
			set { m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	/// <summary>
	/// No input module runs and no pointer or navigation events are sent. Only selection changes
	/// reach handlers here, whereas Unity's EventSystem processes input every frame.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		/// <summary>The first enabled EventSystem, or null when none is.</summary>
		public static EventSystem current
		{
			get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
			set
			{
				if (s_EventSystems.Remove(value)) s_EventSystems.Insert(0, value);
			}
		}

		[SerializeField] int m_DragThreshold = 10;
		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
		public bool alreadySelecting { get { return m_SelectionGuard; } }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			try
			{
				if (selected == m_CurrentSelected) return;
				if (m_CurrentSelected != null)
					foreach (IDeselectHandler h in Handlers<IDeselectHandler>(m_CurrentSelected)) h.OnDeselect(pointer);
				m_CurrentSelected = selected;
				if (selected != null)
					foreach (ISelectHandler h in Handlers<ISelectHandler>(selected)) h.OnSelect(pointer);
			}
			finally { m_SelectionGuard = false; }
		}

		// Like ExecuteEvents: the handlers on the object's active and enabled components.
		static IEnumerable<T> Handlers<T>(GameObject go) where T : class
		{
			if (!go.activeInHierarchy) yield break;
			foreach (T h in go.GetComponents<T>())
				if (!(h is Behaviour b) || b.isActiveAndEnabled) yield return h;
		}

		protected override void OnEnable() { base.OnEnable(); s_EventSystems.Add(this); }
		protected override void OnDisable() { s_EventSystems.Remove(this); base.OnDisable(); }
	}
}
