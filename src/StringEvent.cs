/*
 * Event asset whose Raise passes a string to its listeners.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Event/String Event")]
public class StringEvent : BaseEvent<string>
{
}
