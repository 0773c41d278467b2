// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents: sends an event to the handler components of one GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only five event functors exist here, none for pointer events, and there is no
    /// ExecuteHierarchy or GetEventHandler as in Unity.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } =
            (handler, data) => handler.OnSelect(data);

        public static EventFunction<IDeselectHandler> deselectHandler { get; } =
            (handler, data) => handler.OnDeselect(data);

        public static EventFunction<ISubmitHandler> submitHandler { get; } =
            (handler, data) => handler.OnSubmit(data);

        public static EventFunction<ICancelHandler> cancelHandler { get; } =
            (handler, data) => handler.OnCancel(data);

        public static EventFunction<IMoveHandler> moveHandler { get; } =
            (handler, data) => handler.OnMove(ValidateEventData<AxisEventData>(data));

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null)
            {
                throw new System.ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data == null ? "null" : data.GetType().ToString(), typeof(T)));
            }
            return result;
        }

        /// <summary>
        /// Calls the functor on every component of the target that implements T, skipping
        /// disabled behaviours; an inactive or destroyed target gets nothing. Returns whether any
        /// handler was called.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            for (int i = 0; i < handlers.Count; i++)
            {
                // A handler that throws stops the loop and the exception reaches the caller,
                // unlike Unity, which logs it and goes on to the remaining handlers.
                functor(handlers[i], eventData);
            }
            return handlers.Count > 0;
        }

        private static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component == null || !(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)component);
            }
            return handlers;
        }
    }
}
