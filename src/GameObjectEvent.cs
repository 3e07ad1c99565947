/*
 * Event asset whose Raise passes a GameObject to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/GameObjectEvent")]
public class GameObjectEvent : BaseEvent<GameObject>
{

}
