// Stand-in for Unity's API: UI Toolkit events and callback registration. An event goes to its target
// (PropagationPhase.AtTarget) and then, if it bubbles, to each ancestor (PropagationPhase.BubbleUp).
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum PropagationPhase { None, TrickleDown, AtTarget, DefaultActionAtTarget, BubbleUp, DefaultAction }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public delegate void EventCallback<in TEventType, in TCallbackArgs>(TEventType evt, TCallbackArgs userArgs);

    public interface IEventHandler
    {
        void SendEvent(EventBase e);
    }

    public abstract class EventBase : IDisposable
    {
        public PropagationPhase propagationPhase { get; internal set; }

        public IEventHandler target { get; set; }

        public IEventHandler currentTarget { get; internal set; }

        /// <summary>Whether the event goes on to the target's ancestors after the target.</summary>
        internal virtual bool Bubbles => true;

        public void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        /// <summary>
        /// Each call creates a new event here and Dispose does nothing, while Unity hands out
        /// pooled instances and takes them back.
        /// </summary>
        public static T GetPooled() => new T();
    }

    public class ClickEvent : EventBase<ClickEvent> { }

    public class PointerEnterEvent : EventBase<PointerEnterEvent>
    {
        internal override bool Bubbles => false;
    }

    public class PointerLeaveEvent : EventBase<PointerLeaveEvent>
    {
        internal override bool Bubbles => false;
    }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; protected set; }

        public T newValue { get; protected set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) =>
            new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
    }

    public abstract class CallbackEventHandler : IEventHandler
    {
        private sealed class Registration
        {
            internal Type eventType;
            internal Delegate callback;
            internal bool withArgs;
            internal Action<EventBase> invoke;
        }

        private List<Registration> registrations;

        /// <summary>Adds a callback; a callback already registered for this event type is not added twice.</summary>
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null || Find(typeof(TEventType), callback, false) != null) return;
            (registrations ??= new List<Registration>()).Add(new Registration
            {
                eventType = typeof(TEventType), callback = callback, invoke = e => callback((TEventType)e)
            });
        }

        public void RegisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TUserArgsType userArgs)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null || Find(typeof(TEventType), callback, true) != null) return;
            (registrations ??= new List<Registration>()).Add(new Registration
            {
                eventType = typeof(TEventType), callback = callback, withArgs = true, invoke = e => callback((TEventType)e, userArgs)
            });
        }

        /// <summary>Removes a callback; never throws (it is called from finalizers).</summary>
        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new() =>
            Remove(typeof(TEventType), callback, false);

        public void UnregisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback)
            where TEventType : EventBase<TEventType>, new() =>
            Remove(typeof(TEventType), callback, true);

        private Registration Find(Type eventType, Delegate callback, bool withArgs)
        {
            var list = registrations;
            if (list == null) return null;
            foreach (var r in list)
                if (r.eventType == eventType && r.withArgs == withArgs && r.callback.Equals(callback)) return r;
            return null;
        }

        private void Remove(Type eventType, Delegate callback, bool withArgs)
        {
            if (callback == null) return;
            var r = Find(eventType, callback, withArgs);
            if (r != null) registrations.Remove(r);
        }

        /// <summary>Runs the default behaviour of the element for an event, before its callbacks (a Button's `clicked`).</summary>
        internal virtual void BeforeCallbacks(EventBase evt) { }

        internal void HandleEvent(EventBase evt)
        {
            BeforeCallbacks(evt);
            if (registrations == null) return;
            foreach (var r in registrations.ToArray())
            {
                if (r.eventType != evt.GetType() || !registrations.Contains(r)) continue;
                try
                {
                    r.invoke(evt);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        public abstract void SendEvent(EventBase e);
    }
}
