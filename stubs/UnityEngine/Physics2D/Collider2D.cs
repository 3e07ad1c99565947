// Stand-in for Unity's API: Collider2D as a box (1x1 at its transform unless sized). After each fixed step
// it calls OnTriggerEnter2D on both objects when two colliders start to overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private static readonly List<Collider2D> active = new List<Collider2D>();
        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D()
        {
            Engine.fixedStepHooks.Add(Step);
        }

        [SerializeField] private Vector2 m_Size = new Vector2(1, 1);

        public Vector2 size { get => m_Size; set => m_Size = value; }

        public bool OverlapPoint(Vector2 point)
        {
            var c = transform.position;
            return Mathf.Abs(point.x - c.x) <= m_Size.x / 2 && Mathf.Abs(point.y - c.y) <= m_Size.y / 2;
        }

        private bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Mathf.Abs(a.x - b.x) < (m_Size.x + other.m_Size.x) / 2 && Mathf.Abs(a.y - b.y) < (m_Size.y + other.m_Size.y) / 2;
        }

        private void OnEnable() => active.Add(this);

        private void OnDisable() => active.Remove(this);

        /// <summary>The enabled colliders under a world point, in creation order.</summary>
        internal static List<Collider2D> At(Vector2 point) => active.Where(c => c && c.OverlapPoint(point)).ToList();

        private static void Step()
        {
            var colliders = active.Where(c => c && c.gameObject.activeInHierarchy).ToList();
            touching.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2) || !p.Item1.Overlaps(p.Item2));
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (a.gameObject == b.gameObject || touching.Contains((a, b)) || !a.Overlaps(b)) continue;
                    touching.Add((a, b));
                    foreach (var c in a.gameObject.GetComponents<Component>()) Engine.Send(c, "OnTriggerEnter2D", b);
                    foreach (var c in b.gameObject.GetComponents<Component>()) Engine.Send(c, "OnTriggerEnter2D", a);
                }
            }
        }
    }
}
