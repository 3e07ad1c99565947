// Stand-in for Unity's API: UnityEngine.Object, with Unity's null rules (a destroyed object equals null).
using System;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool destroyed;
        internal bool destroyQueued;

        public virtual string name { get => m_Name; set => m_Name = value; }

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, null, position);

        /// <summary>Destroys the object at the end of this frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }
    }
}
