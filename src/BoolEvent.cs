/*
 * Event asset whose Raise passes a bool to its listeners.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Event/Bool Event")]
public class BoolEvent : BaseEvent<bool>
{
}
