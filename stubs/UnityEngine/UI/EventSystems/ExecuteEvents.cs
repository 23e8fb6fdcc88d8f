// Stand-in of the Unity engine: ExecuteEvents (real: calls the handler interface on every active component of the target that implements it).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        private static readonly EventFunction<ISelectHandler> s_SelectHandler = (h, d) => h.OnSelect(d);
        private static readonly EventFunction<IDeselectHandler> s_DeselectHandler = (h, d) => h.OnDeselect(d);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClickHandler; } }
        public static EventFunction<ISelectHandler> selectHandler { get { return s_SelectHandler; } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return s_DeselectHandler; } }

        // Calls functor on each component of target that implements T and is active (a Behaviour must be
        // enabled and its object active in the hierarchy). True when at least one handler was called.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || functor == null)
                return false;

            var handlers = new List<T>();
            foreach (Component component in new List<Component>(target.m_Components))
            {
                if (!Object.IsAlive(component))
                    continue;
                if (!(component is T))
                    continue;
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !(behaviour.enabled && behaviour.gameObject.activeInHierarchy))
                    continue;
                handlers.Add((T)(object)component);
            }

            foreach (T handler in handlers)
                functor(handler, eventData);

            return handlers.Count > 0;
        }
    }
}
