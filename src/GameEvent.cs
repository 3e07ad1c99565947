/*
 * Event asset with no payload; it uses the non-generic Raise and listeners.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Event/GameEvent")]
public class GameEvent : BaseEvent
{
}
