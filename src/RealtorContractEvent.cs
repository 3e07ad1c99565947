/*
 * Event asset whose Raise passes a RealtorContract to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/RealtorContractEvent")]
public class RealtorContractEvent : BaseEvent<RealtorContract>
{
    
}
