// Stand-in of the Unity engine: Selectable, the base of the UI controls (real: interactable state, selection through
// the EventSystem, selection state and the state transition call; the tint goes to the target graphic at once).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Unity's None (0) is missing here, so no value names the absence of a transition.
        /// </summary>
        public enum Transition
        {
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3
        }

        protected enum SelectionState
        {
            Normal = 0,
            Highlighted = 1,
            Pressed = 2,
            Disabled = 3
        }

        private bool m_Interactable = true;
        private bool m_HasSelection;

        public Transition transition { get; set; } = Transition.ColorTint;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        public Graphic targetGraphic { get; set; }

        // The target graphic seen as an Image.
        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        // A control made not interactable while selected loses the selection.
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                EvaluateAndTransitionToSelectionState();
            }
        }

        public virtual bool IsInteractable()
        {
            // Only this control's own flag counts here, while Unity also needs the enclosing
            // CanvasGroups to allow interaction.
            return m_Interactable;
        }

        protected SelectionState currentSelectionState
        {
            // Pressed is never returned because no pointer state is kept, while Unity gives it
            // while the pointer is held down.
            get
            {
                if (!IsInteractable())
                    return SelectionState.Disabled;
                if (m_HasSelection)
                    return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        // Without a target graphic set, the Graphic on the same object is used.
        protected override void Awake()
        {
            base.Awake();
            if (targetGraphic == null)
                targetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_HasSelection = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            DoStateTransition(currentSelectionState, true);
        }

        // Pointer and selection state are forgotten, and the tint goes back to plain white.
        protected override void OnDisable()
        {
            m_HasSelection = false;
            if (transition == Transition.ColorTint && targetGraphic != null)
                targetGraphic.CrossFadeColor(Color.white, 0f, true, true);
            base.OnDisable();
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Sprite swap and animation transitions do nothing here, while Unity swaps the sprite
            // or sets an animator trigger.
            if (transition != Transition.ColorTint || targetGraphic == null)
                return;
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted: tint = colors.highlightedColor; break;
                case SelectionState.Disabled: tint = colors.disabledColor; break;
                default: tint = colors.normalColor; break;
            }
            targetGraphic.CrossFadeColor(tint * colors.colorMultiplier, instant ? 0f : colors.fadeDuration, true, true);
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive())
                return;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
                return;
            system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }
    }
}
