/*
 * Event asset whose Raise passes a ContractData to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/ContractDataEvent")]
public class ContractDataEvent : BaseEvent<ContractData>
{

}
