/*
 * On start, sends the attached NavMeshAgent toward the destination object's position, with agent
 * rotation and up-axis updates off.
 */
using UnityEngine;
using UnityEngine.AI;

public class Character : MonoBehaviour
{
    public GameObject destination;
    
    void Start()
    {
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        agent.destination = destination.transform.position;
    }
}
