/*
 * Event asset whose Raise passes a Car to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/CarEvent")]
public class CarEvent : BaseEvent<Car>
{

}
