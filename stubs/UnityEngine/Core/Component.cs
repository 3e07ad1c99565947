// Stand-in for Unity's API: Component, Behaviour and MonoBehaviour (coroutines run in the Engine's frame loop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        /// <summary>Whether the component counts as enabled (Behaviours and Renderers can be switched off).</summary>
        internal virtual bool IsEnabledFlag => true;
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;

        internal override bool IsEnabledFlag => m_Enabled;
    }

    /// <summary>
    /// Only the IEnumerator overload of StartCoroutine and a StopCoroutine that takes a Coroutine
    /// exist in this stub, whereas Unity's MonoBehaviour also offers string overloads,
    /// StopAllCoroutines and Invoke.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeAt;
        internal bool endOfFrame;
        internal Coroutine waitFor;
        internal bool done;
        internal long lastStepFrame = -1;
    }
}
