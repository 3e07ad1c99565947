using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the general UI for showing information about the current state of the game and different things in the world. Also handles which elements are shown and hiding the rest,
/// when new information is required.
/// </summary>
public class DisplayInformation : MonoBehaviour
{
    private DisplayContractInformation contractInformation;

    private DisplayMallInformation mallInformation;

    private DisplayEmptyInformation emptyInformation;

    private DisplayLotInformation lotInformation;

    private DisplayDisasterInformation disasterInformation;

    private DisplayDestroyedLotInformation destroyedInformation;

    private DisplayLotUnplaceable unplaceableInformation;

    private DisplayCustomerInformation customerInformation;

    private DisplayUnassignedInformation unassignedInformation;

    private DisplayLotRenovation lotRenovation;

    private List<IDisplayInformation> informationDisplays;

    /// <summary>
    /// Find all the individual information displays.
    /// </summary>
    private void Start()
    {
        informationDisplays = new(8);

        contractInformation = GetComponentInChildren<DisplayContractInformation>();
        mallInformation = GetComponentInChildren<DisplayMallInformation>();
        emptyInformation = GetComponentInChildren<DisplayEmptyInformation>();
        lotInformation = GetComponentInChildren<DisplayLotInformation>();
        disasterInformation = GetComponentInChildren<DisplayDisasterInformation>();
        destroyedInformation = GetComponentInChildren<DisplayDestroyedLotInformation>();
        unplaceableInformation = GetComponentInChildren<DisplayLotUnplaceable>();
        customerInformation = GetComponentInChildren<DisplayCustomerInformation>();
        unassignedInformation = GetComponentInChildren<DisplayUnassignedInformation>();
        lotRenovation = GetComponentInChildren<DisplayLotRenovation>();

        informationDisplays.Add(contractInformation);
        informationDisplays.Add(mallInformation);
        informationDisplays.Add(emptyInformation);
        informationDisplays.Add(lotInformation);
        informationDisplays.Add(disasterInformation);
        informationDisplays.Add(destroyedInformation);
        informationDisplays.Add(unplaceableInformation);
        informationDisplays.Add(customerInformation);
        informationDisplays.Add(unassignedInformation);
        informationDisplays.Add(lotRenovation);
    }

    /// <summary>
    /// Shows information about a contract and hides all other infosreens.
    /// </summary>
    /// <param name="contractData"></param>
    public void ShowContractInformation(ContractData contractData)
    {
        HideInformationScreens();
        contractInformation.Display(contractData);
        lotInformation.Display();
    }

    /// <summary>
    /// Shows information about the mall and hides all other infosreens.
    /// </summary>
    public void ShowMallInformation()
    {
        HideInformationScreens();
        mallInformation.Display();
    }

    /// <summary>
    /// Shows information about an empty lot used for searching for a realtor to rent it out and hides all other infosreens.
    /// </summary>
    public void ShowRealtorSeachingInformation()
    {
        HideInformationScreens();
        emptyInformation.Display();
        lotInformation.Display();
    }

    /// <summary>
    /// Shows information about shops that can be rented and hides all other infosreens.
    /// </summary>
    /// <param name="offers"></param>
    public void ShowOffersInformation(List<OfferData> offers)
    {
        HideInformationScreens();
        emptyInformation.Display(offers);
        lotInformation.Display();
    }

    /// <summary>
    /// Shows an empty lot that can be rented and hides all other infosreens.
    /// </summary>
    /// <param name="shopSize"></param>
    public void ShowEmptyInformation(int shopSize)
    {
        HideInformationScreens();
        emptyInformation.Display(shopSize);
        lotInformation.Display();
    }

    /// <summary>
    /// Shows the information about renovations and hides all other infosreens.
    /// </summary>
    public void ShowRenovationInformation()
    {
        HideInformationScreens();
        lotRenovation.Display();
        lotInformation.Display();
    }

    /// <summary>
    /// Shows information about a destroyed lot and hides all other infosreens.
    /// </summary>
    public void ShowLotDestroyedInformation()
    {
        HideInformationScreens();
        lotInformation.Display();
        destroyedInformation.Display();
    }

    /// <summary>
    /// Shows information about a disaster and hides all other infosreens.
    /// </summary>
    /// <param name="disasterInfo"></param>
    public void ShowDisasterInformation(DisasterInformation disasterInfo)
    {
        HideInformationScreens();
        disasterInformation.Display(disasterInfo);
    }

    /// <summary>
    /// Shows information that a lot cannot be placed on the given lot and hides all other infosreens.
    /// </summary>
    public void ShowUnplaceableInformation()
    {
        HideInformationScreens();
        unplaceableInformation.Display();
        lotInformation.Display();
    }

    /// <summary>
    /// Shows information about a customer and hides all other infosreens.
    /// </summary>
    /// <param name="customerData"></param>
    public void ShowCustomerInformation(CustomerData customerData)
    {
        HideInformationScreens();
        customerInformation.Display(customerData);
    }

    /// <summary>
    /// Shows the information for placing a new lot and hides all other infosreens.
    /// </summary>
    public void ShowUnassignedInformation(Vector3Int position)
    {
        HideInformationScreens();
        unassignedInformation.Display(position);
    }

    /// <summary>
    /// Shows the information a customer is looking at a newly finished lot and hides all other infosreens.
    /// </summary>
    /// <param name="contractData"></param>
    public void ShowMovingInInformation(ContractData contractData)
    {
        HideInformationScreens();
        contractInformation.DisplayMovingIn(contractData);
        lotInformation.Display();
    }

	/// <summary>
	/// Hides all the UI elements for sowing information.
	/// </summary>
	public void HideInformationScreens()
    {
        foreach (IDisplayInformation information in informationDisplays)
        {
            information.Hide();
        }
    }
}
