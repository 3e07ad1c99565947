/*
 * Announces its GameObject through parkingLotAdded when it starts and through parkingLotRemoved
 * when it is destroyed, so listeners can track the available spaces; a click is only logged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ParkingLot : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private GameObjectEvent parkingLotAdded;
    [SerializeField]
    private GameObjectEvent parkingLotRemoved;

    private void Start()
    {
        parkingLotAdded.Raise(this.gameObject);
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        Debug.Log("Parking Lot clicked");
    }

    private void OnDestroy()
    {
        parkingLotRemoved.Raise(this.gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
