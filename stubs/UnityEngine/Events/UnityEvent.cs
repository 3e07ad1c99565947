// Stand-in for Unity's API: UnityEvent and UnityAction. Listeners run in the order added; duplicates are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate call) => calls.Add(call);

        protected void Remove(Delegate call) => calls.RemoveAll(c => c.Equals(call));

        protected IEnumerable<T> Calls<T>() where T : Delegate => calls.Cast<T>().ToList();

        public void RemoveAllListeners() => calls.Clear();

        /// <summary>
        /// A copy for a cloned object, as Unity copies an event's persistent calls: a listener whose target
        /// the remap knows is bound to the mapped target; a lambda's captured objects are remapped likewise.
        /// </summary>
        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            // Every listener is copied here, including those added at run time by AddListener,
            // unlike Unity, whose Instantiate carries over only persistent calls set up in the
            // Inspector; static methods, whose target is null, are kept unchanged.
            copy.calls = calls.Select(d => d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), Remap(d.Target, remap), d.Method)).ToList();
            return copy;
        }

        private static object Remap(object target, Func<object, object> remap)
        {
            // A closure object gets a fresh instance whose captured fields are each run through
            // the remap, so a lambda that captured the original points at its clone.
            if (!target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return remap(target);
            var closure = RuntimeHelpers.GetUninitializedObject(target.GetType());
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var value = field.GetValue(target);
                field.SetValue(closure, value == null ? null : remap(value));
            }
            return closure;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            foreach (var call in Calls<UnityAction>()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Calls<UnityAction<T0, T1>>()) call(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var call in Calls<UnityAction<T0, T1, T2>>()) call(arg0, arg1, arg2);
        }
    }
}
