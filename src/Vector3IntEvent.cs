/*
 * Event asset whose Raise passes a Vector3Int to its listeners.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Event/Vector3Int Event")]
public class Vector3IntEvent : BaseEvent<Vector3Int>
{
}
