/*
 * Event asset whose Raise passes a NotificationData to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/NotificationEvent")]
public class NotificationEvent : BaseEvent<NotificationData>
{

}
