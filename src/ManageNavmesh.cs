/*
 * Rebuilds the NavMeshPlus surface on this GameObject on demand; UpdateNavmesh works only after
 * Start has run.
 */
using NavMeshPlus.Components;
using UnityEngine;

public class ManageNavmesh : MonoBehaviour
{
    private NavMeshSurface navMeshSurface;

    private void Start()
    {
        navMeshSurface = GetComponent<NavMeshSurface>();
    }

    public void UpdateNavmesh()
    {
        navMeshSurface.BuildNavMesh();
    }
}
