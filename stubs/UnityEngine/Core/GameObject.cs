// Stand-in for Unity's API: GameObject with its components, tag, activity and scene lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool isPrefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.Register(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeInHierarchy =>
            !destroyed && m_ActiveSelf && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.HierarchyActivityChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>Self first, then the active children depth-first.</summary>
        public T GetComponentInChildren<T>()
        {
            // This returns the object's own component even when the object is inactive, unlike
            // Unity, where the search by default skips components on inactive objects, including
            // this one.
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Self first, then each parent.</summary>
        public T GetComponentInParent<T>()
        {
            // This walks up through inactive parents as well, unlike Unity, which by default skips
            // components on inactive objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Only an exact name match counts here, unlike Unity, where a name containing '/' is
        /// treated as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// An undefined tag just gives an empty array here, unlike Unity, which throws for a tag
        /// not defined in the tag manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }
}
