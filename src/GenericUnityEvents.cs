/*
 * Declares one serializable UnityEvent subclass and one concrete listener component per payload
 * type. Each listener closes the matching generic BaseListener over its event asset type and
 * response type. Unity components cannot be generic, so these empty subclasses are what gets
 * attached to GameObjects. The [Serializable] response classes let the Response field be saved and
 * edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


[System.Serializable]
public class MyCarEvent : UnityEvent<Car> { }

public class CarListener : BaseListener<Car, CarEvent, MyCarEvent>
{

}

[System.Serializable]
public class MyContractDataEvent : UnityEvent<ContractData> { }

public class ContractDataListener : BaseListener<ContractData, ContractDataEvent, MyContractDataEvent>
{

}

[System.Serializable]
public class MyCustomerDataEvent : UnityEvent<CustomerData> { }

public class CustomerDataListener : BaseListener<CustomerData, CustomerDataEvent, MyCustomerDataEvent>
{

}

[System.Serializable]
public class MyDisasterInformationEvent : UnityEvent<DisasterInformation> { }

public class DisasterInformationListener : BaseListener<DisasterInformation, DisasterInformationEvent, MyDisasterInformationEvent>
{

}

[System.Serializable]
public class MyFloatEvent : UnityEvent<float> { }

public class FloatListener : BaseListener<float, FloatEvent, MyFloatEvent>
{

}

/// <summary>
/// Uses the parameterless BaseListener with the base event type and a plain UnityEvent, so it can
/// listen to any BaseEvent and invokes its response without data.
/// </summary>
public class GameEventListener : BaseListener<BaseEvent, UnityEvent>
{

}

[System.Serializable]
public class MyObjectEvent : UnityEvent<GameObject> { }

public class GameObjectListener : BaseListener<GameObject, GameObjectEvent, MyObjectEvent>
{

}

[System.Serializable]
public class MyIntEvent : UnityEvent<int> { }

public class IntListener : BaseListener<int, IntEvent, MyIntEvent>
{

}

[System.Serializable]
public class MyNotificationEvent : UnityEvent<NotificationData> { }

public class NotificationListener : BaseListener<NotificationData, NotificationEvent, MyNotificationEvent>
{

}

[System.Serializable]
public class MyOfferDataEvent : UnityEvent<OfferData> { }

public class OfferDataListener : BaseListener<OfferData, OfferDataEvent, MyOfferDataEvent>
{

}

[System.Serializable]
public class MyOfferDataListEvent : UnityEvent<List<OfferData>> { }

/// <summary>
/// Receives the whole offer list in one raise, not one raise per offer.
/// </summary>
public class OfferDataListListener : BaseListener<List<OfferData>, OfferDataListEvent, MyOfferDataListEvent>
{

}

[System.Serializable]
public class MyRealtorContractEvent : UnityEvent<RealtorContract> { }

public class RealtorContractListener : BaseListener<RealtorContract, RealtorContractEvent, MyRealtorContractEvent>
{

}

[System.Serializable]
public class MyStringEvent : UnityEvent<string> { }

public class StringListener : BaseListener<string, StringEvent, MyStringEvent>
{

}


/// <summary>
/// Tile cell coordinates, as used by the lot code for tile positions.
/// </summary>
[System.Serializable]
public class MyVector3IntEvent : UnityEvent<Vector3Int> { }

public class Vector3IntListener : BaseListener<Vector3Int, Vector3IntEvent, MyVector3IntEvent>
{

}
