/*
 * Event asset whose Raise passes a CustomerData to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/CustomerDataEvent")]
public class CustomerDataEvent : BaseEvent<CustomerData>
{

}
