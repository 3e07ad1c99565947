/*
 * Event asset whose Raise passes an OfferData to its listeners.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/OfferDataEvent")]
public class OfferDataEvent : BaseEvent<OfferData>
{

}
