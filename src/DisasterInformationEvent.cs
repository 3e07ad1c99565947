/*
 * Event asset whose Raise passes a DisasterInformation to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/DisasterInformationEvent")]
public class DisasterInformationEvent : BaseEvent<DisasterInformation>
{

}
