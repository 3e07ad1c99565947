/*
 * Event asset passing a cell position and a GameObject together as one tuple.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Event/Vector3Int GameObject Event")]
public class Vector3GOEvent : BaseEvent<(Vector3Int, GameObject)>
{
}
