// Stand-in of the Unity engine: EventSystem (real: the current system, the selected object and the select/deselect
// calls on it; no pointer raycasts, since nothing is rendered).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // The enabled event systems; the first one is the current one.
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private bool m_ModuleActivated;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                // Only an enabled event system can become the current one.
                int index = s_Systems.IndexOf(value);
                if (index >= 0)
                {
                    s_Systems.RemoveAt(index);
                    s_Systems.Insert(0, value);
                }
            }
        }

        public GameObject firstSelectedGameObject { get; set; }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        public bool sendNavigationEvents { get; set; } = true;

        public bool alreadySelecting { get { return m_SelectionGuard; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            m_ModuleActivated = false;
            base.OnDisable();
        }

        // The input module of the current system is activated on its first frame: it selects the
        // selected object again, or else the first selected one.
        protected virtual void Update()
        {
            if (current != this || m_ModuleActivated)
                return;
            BaseInputModule module = GetComponent<BaseInputModule>();
            if (module == null || !module.IsActive())
                return;
            m_ModuleActivated = true;
            GameObject toSelect = m_CurrentSelected != null ? m_CurrentSelected : firstSelectedGameObject;
            SetSelectedGameObject(toSelect, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // The old selection gets OnDeselect, the new one OnSelect. A selection made from inside these
        // calls is ignored.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
                return;
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        // No UI is rendered, so the pointer is never over any of it.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
