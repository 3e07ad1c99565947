/*
 * On pointer release, selects this object and raises the company information event; Unity sends
 * pointer-up only to handlers of pointer-down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HandleMallDetails : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private GameEvent selectedCompanyInformation;
    [SerializeField] private GameObjectVariable selectedObject;
    
    public void OnPointerUp(PointerEventData pointerEventData)
    {
        selectedObject.Value = gameObject;
        selectedCompanyInformation.Raise();
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
    }
}
