/*
 * Drives the detail panel for one shop lot, using the LotManager on the same GameObject as its
 * data source. A click, a notification click or the lot's LotSelected callback marks this lot as
 * selected and raises one panel event chosen by the lot's state. Most public handlers are reached
 * by events broadcast to every lot, so they act only when selectedObject points at this lot. The
 * offer-accept listener is enabled only while this lot's offers are in play, so only then is it
 * registered with its event.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandleLotDetails : BuildingHandler
{
    [SerializeField] private ContractDataEvent showContractEvent;
    [SerializeField] private OfferDataListEvent showOffersEvent;
    [SerializeField] private GameEvent showRealtorSearchingEvent;
    [SerializeField] private IntEvent showEmptyEvent;
    [SerializeField] private DisasterInformationEvent showDisasterEvent;
    [SerializeField] private GameEvent showLotDestroyedEvent;
    [SerializeField] private GameEvent showLotUnavailable;
    [SerializeField] private ContractDataEvent showMovingInEvent;
    [SerializeField] private GameEvent showRenovatingEvent;

    [SerializeField] private GameObjectVariable selectedObject;
    /// <summary>
    /// Toggled by enabled to register and unregister with the accept event; it starts disabled in
    /// Awake.
    /// </summary>
    [SerializeField] private OfferDataListener acceptOfferListener;

    [SerializeField] private IntEvent realtorNextOffersEvent;
    [SerializeField] private RealtorVariable currentRealtor;

    private LotManager lotManager;
    private ContractData contractData;
    
    /// <summary>
    /// Fixed price of creating a new lot.
    /// </summary>
    public override float BuildingCosts => 2000;
    public override string ButtonDescription => "Create new lot";
    
    private void Awake()
    {
        acceptOfferListener.enabled = false;

        lotManager = GetComponent<LotManager>();
        // Cached once here; later methods read and change this cached contract data.
        contractData = lotManager.GetContractData();
    }

    private void Start()
    {
        selectedObject.valueChanged.AddListener(SelectedObjectChanged);
        
        var lotInformation = lotManager.GetLotInformation();
        // Lets the shop list row for this lot open this panel.
        lotInformation.LotSelected += LotClicked;
    }

    public override void Setup(List<Vector3Int> positions, Vector3Int entranceTilePosition, Vector3 entranceDirection)
    {
        // A newly built lot starts with no shop, zero rent, commission, length and maintenance,
        // and not destroyed.
        lotManager.SetInitialData(null, 0, 0, 0, 0, false, positions, entranceTilePosition, entranceDirection);
        LotClicked();
    }

    public override void DirectClick()
    {
        LotClicked();
    }

    public override void NotificationClick()
    {
        LotClicked();
    }

    public void UpdateScreen()
    {
        if (selectedObject.Value == gameObject)
        {
            LotClicked();
        }
    }

    /// <summary>
    /// Sets the selection before raising, so handlers see this lot as selected, then disposes the
    /// lot's notifications once the panel has been shown.
    /// </summary>
    private void LotClicked()
    {
        selectedObject.Value = gameObject;

        switch (lotManager.GetLotState())
        {
            case LotState.Disaster:
                showDisasterEvent.Raise(lotManager.GetDisaster());
                break;
            case LotState.Renovating:
                // While renovating, a rent above zero means a contract exists, so the contract
                // view is shown; rent 0 shows the plain renovating view.
                if (lotManager.GetLotInformation().ContractData.Rent > 0)
                {
                    showContractEvent.Raise(lotManager.GetLotInformation().ContractData);
                }
                else
                {
                    showRenovatingEvent.Raise();
                }
                break;
            case LotState.Destroyed:
                showLotDestroyedEvent.Raise();
                break;
            case LotState.Unavailable:
                showLotUnavailable.Raise();
                break;
            case LotState.Realtor:
                showRealtorSearchingEvent.Raise();
                break;
            case LotState.Offers:
                // The realtor is published before the offers are raised, so the offers screen can
                // read it.
                currentRealtor.Value = lotManager.GetRealtorOrder().Realtor;
                showOffersEvent.Raise(lotManager.GetOffers());
                acceptOfferListener.enabled = true;
                break;
            case LotState.Contract:
                showContractEvent.Raise(contractData);
                break;
            case LotState.Empty:
                // The empty-lot view gets the number of tiles the lot covers.
                showEmptyEvent.Raise(GetTilePositionsCount());
                break;
            case LotState.MovingIn:
                showMovingInEvent.Raise(contractData);
                break;
        }
        lotManager.DisposeNotifications();
    }

    public void ShowNewOffers(List<OfferData> offers)
    {
        if (selectedObject.Value == gameObject)
        {
            currentRealtor.Value = lotManager.GetRealtorOrder().Realtor;
            showOffersEvent.Raise(offers);
            acceptOfferListener.enabled = true;
        }
    }

    public void UpdateRealtorNextOffer(int days)
    {
        if (selectedObject.Value == gameObject)
        {
            realtorNextOffersEvent.Raise(days);
        }
    }
    
    public void RealtorSearchAgain()
    {
        if (selectedObject.Value == gameObject)
        {
            // Passing null puts the realtor back to searching without a new order.
            lotManager.SetRealtorWorking(null);
            showRealtorSearchingEvent.Raise();
        }
    }

    public void DismissOffers()
    {
        if (selectedObject.Value == gameObject)
        {
            lotManager.DismissRealtor();
            acceptOfferListener.enabled = false;
        }
    }

    /// <summary>
    /// Has no selection check: it copies the offer's terms into the cached contract and shows the
    /// moving-in view.
    /// </summary>
    public void SetAcceptedOffer(OfferData offer)
    {
        contractData.ContractLength = offer.ContractLength;
        contractData.Commission = offer.Commission;
        contractData.Rent = offer.Rent;
        contractData.ShopData = offer.ShopData;
        
        showMovingInEvent.Raise(contractData);
    }
    
    public void ClosedOfferScreen()
    {
        acceptOfferListener.enabled = false;
    }
    
    public void SetRealtorOrder(RealtorContract order)
    {
        if (selectedObject.Value != gameObject)
            return;
        
        // Enabled before the order is set, so the accept listener is registered while the realtor
        // works.
        acceptOfferListener.enabled = true;
        
        lotManager.SetRealtorWorking(order);
        showRealtorSearchingEvent.Raise();
    }
    
    public override void AddTilePosition(Vector3Int position)
    {
        // Both the handler's own tile list and the LotManager are kept in step.
        base.AddTilePosition(position);
        lotManager.AddTilePosition(position);
    }
    
    public override void RemoveTilePosition(Vector3Int position)
    {
        base.RemoveTilePosition(position);
        lotManager.RemoveTilePosition(position);
    }

    private void SelectedObjectChanged()
    {
        // Leaves the listener alone while this lot stays selected; any other selection stops this
        // lot from taking offer accepts.
        if (selectedObject.Value == gameObject)
            return;

        acceptOfferListener.enabled = false;
    }
    
    public override bool CanBeReleased()
    {
        return lotManager.CanBeReleased();
    }
    
    public override (Vector3Int position, Vector3 direction) GetEntrance()
    {
        return (lotManager.GetLotInformation().EntranceTilePosition, lotManager.GetLotInformation().EntranceDirection);
    }
    
    public override void SetEntrance(Vector3Int position, Vector3 direction)
    {
        lotManager.PlaceDoor(position, direction);
    }

    public override void HideEntrance()
    {
        lotManager.HalfTransparentDoor();
    }
}
