// Stand-in for Unity's API: Transform. Holds a local position under its parent (no rotation or scale),
// so moving a parent moves its children, as in Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition;
            set => m_LocalPosition = m_Parent == null ? value : value - m_Parent.position;
        }

        /// <summary>
        /// Both directions are fixed world axes here, since this stub keeps no rotation, unlike
        /// Unity, where they follow the rotation.
        /// </summary>
        public Vector3 up => Vector3.up;

        public Vector3 right => Vector3.right;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }

        public Transform root => m_Parent == null ? this : m_Parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            bool wasActive = gameObject.activeInHierarchy;
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.HierarchyActivityChanged(gameObject, wasActive);
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }
}
