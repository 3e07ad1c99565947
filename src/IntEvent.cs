/*
 * Event asset whose Raise passes an int to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/IntEvent")]
public class IntEvent : BaseEvent<int>
{

}
