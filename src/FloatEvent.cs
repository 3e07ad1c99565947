/*
 * Event asset whose Raise passes a float to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/FloatEvent")]
public class FloatEvent : BaseEvent<float>
{

}
