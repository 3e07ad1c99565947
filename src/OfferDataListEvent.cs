/*
 * Event asset whose Raise passes a whole list of OfferData in one call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Event/OfferDataListEvent")]
public class OfferDataListEvent : BaseEvent<List<OfferData>>
{

}
