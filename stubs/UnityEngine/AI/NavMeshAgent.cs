// Stand-in for Unity's API: NavMeshAgent walking in a straight line to its destination (no navmesh),
// at `speed` units per second of game time; a disabled agent does not move and forgets its path.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private bool hasDestination;
        private Vector3 m_Destination;

        [SerializeField] private float m_Speed = 3.5f;

        public float speed { get => m_Speed; set => m_Speed = value; }

        public bool updateRotation { get; set; } = true;

        public bool updateUpAxis { get; set; } = true;

        public Vector3 destination
        {
            get => hasDestination ? m_Destination : transform.position;
            set => SetDestination(value);
        }

        public bool hasPath => enabled && hasDestination;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_Destination = target;
            hasDestination = true;
            return true;
        }

        private void OnDisable() => hasDestination = false;

        private void Update()
        {
            if (hasDestination)
                transform.position = Vector3.MoveTowards(transform.position, m_Destination, m_Speed * Time.deltaTime);
        }
    }
}

namespace NavMeshPlus.Components
{
    using UnityEngine;

    /// <summary>Stand-in for NavMeshPlus's surface: baking is not rebuilt, only counted.</summary>
    public class NavMeshSurface : MonoBehaviour
    {
        public int buildCount { get; private set; }

        public void BuildNavMesh() => buildCount++;
    }
}
