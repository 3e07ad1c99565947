/*
 * Lists every lot in the info popup's Shops screen, one row per lot, rebuilt whenever the lot
 * information list reports a data change. Each row listens to its lot's contract, contract length
 * and maintenance changes to refresh just its own labels. Removal closures are kept for every row,
 * so the next rebuild can detach them before the rows are dropped. Clicking a row selects that lot
 * and closes the popup.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class LotListInfoScreen : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset lotInfoContainer;
    [SerializeField] private LotInformationList lotInformationList;
    [SerializeField] private VisualTreeAsset lotInfoTemplate;
    
    private InfoPopup infoPopup;
    
    private const string Invisible = "invisible";
    
    private ScrollView lotInformationScrollView;
    private readonly List<UnityAction> removeRowListeners = new List<UnityAction>();

    private void Start()
    {
        infoPopup = GetComponentInParent<InfoPopup>();
        // Adds the container as the popup's Shops screen, and the rows go into its scroll view.
        var lotContainer = infoPopup.AddScreen(lotInfoContainer, InfoPopupScreens.Shops);
        lotInformationScrollView = lotContainer.Q<ScrollView>("LotInfoScrollView");
        
        lotInformationList.DataChanged.AddListener(Setup);
    }

    private void OnDestroy()
    {
        lotInformationList.DataChanged.RemoveListener(Setup);
    }
    
    private void Setup()
    {
        // Clear all listed lots and the listeners of their rows
        removeRowListeners.ForEach(removeListeners => removeListeners());
        removeRowListeners.Clear();
        lotInformationScrollView.Clear();

        foreach (var lotInformation in lotInformationList.GetEntries())
        {
            var template = lotInfoTemplate.Instantiate();
            // Each closure captures this row's template and lot, so a change updates only its own
            // row.
            UnityAction contractChanged = () => SetContractData(template, lotInformation.ContractData);
            UnityAction contractLengthChanged = () => SetContractLength(template, lotInformation.ContractData.ContractLength);
            UnityAction maintenanceChanged = () => SetMaintenanceLevel(template, lotInformation.MaintenanceLevel);

            SetContractData(template, lotInformation.ContractData);
            // Contract changes refresh every contract field, while length changes touch only the
            // length label.
            lotInformation.ContractData.ContractChanged.AddListener(contractChanged);
            lotInformation.ContractData.ContractLengthChanged.AddListener(contractLengthChanged);
            SetMaintenanceLevel(template, lotInformation.MaintenanceLevel);
            lotInformation.ValueChanged.AddListener(maintenanceChanged);
            // Keeps the exact delegate instances, since RemoveListener needs the same ones that
            // were added.
            removeRowListeners.Add(() =>
            {
                lotInformation.ContractData.ContractChanged.RemoveListener(contractChanged);
                lotInformation.ContractData.ContractLengthChanged.RemoveListener(contractLengthChanged);
                lotInformation.ValueChanged.RemoveListener(maintenanceChanged);
            });
            // Upkeep and rent use de-AT currency, whole units, not the player's culture.
            template.Q<Label>("UpkeepLabel").text = lotInformation.Upkeep.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            template.Q<Label>("RentLabel").text = lotInformation.ContractData.Rent.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            // This row's maintenance label is always hidden; the level is shown by the bar width.
            template.Q<Label>("MaintenanceLabel").style.display = DisplayStyle.None;

            template.RegisterCallback<ClickEvent>(_ => 
            {
                // Invokes the lot's LotSelected callback, which HandleLotDetails has hooked to
                // LotClicked, before closing the popup.
                lotInformation.LotSelected();
                infoPopup.ClosePopup();
            });

            lotInformationScrollView.Add(template);
        }
    }

    private void SetContractData(VisualElement template, ContractData contractData)
    {
        // No shop means an empty lot: the name shows a notice and the shop-only fields get the
        // invisible class.
        if (contractData.ShopData == null)
        {
            template.Q<Label>("ShopName").text = "This lot is empty!";
            
            template.Q<Label>("ShopCategory").AddToClassList(Invisible);
            template.Q<Label>("RentLabel").AddToClassList(Invisible);
            template.Q<Label>("ContractLength").AddToClassList(Invisible);
            template.Q<RatingElement>().AddToClassList(Invisible);
        }
        else
        {
            // Visibility is restored, since a row can go from empty to leased.
            template.Q<Label>("ShopCategory").RemoveFromClassList(Invisible);
            template.Q<Label>("RentLabel").RemoveFromClassList(Invisible);
            template.Q<Label>("ContractLength").RemoveFromClassList(Invisible);
            template.Q<RatingElement>().RemoveFromClassList(Invisible);

            template.Q<Label>("ShopName").text = contractData.ShopData.name;
            template.Q<Label>("ShopCategory").text = contractData.ShopData.shopCategoryData.name;
            template.Q<Label>("RentLabel").text = contractData.Rent.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            template.Q<Label>("ContractLength").text = contractData.ContractLength.ToString();

            template.Q<RatingElement>().UpdateRating(contractData.ShopData.rating);
        }
    }

    private void SetContractLength(VisualElement template, int length)
    {
        // A length of 0 or below hides the label rather than showing a zero.
        if (length > 0)
        {
            template.Q<Label>("ContractLength").RemoveFromClassList(Invisible);
            template.Q<Label>("ContractLength").text = length.ToString();
        }
        else
        {
            template.Q<Label>("ContractLength").AddToClassList(Invisible);
        }
    }
    
    private void SetMaintenanceLevel(VisualElement template, int maintenanceLevel)
    {
        // The level is used as a percentage width, so 75 fills three quarters of the bar.
        template.Q<VisualElement>("CurrentMaintenance").style.width = new Length(maintenanceLevel, LengthUnit.Percent);
    }

    public void ShowLotList()
    {
        // Opens the popup on the Shops screen that Start registered.
        infoPopup.ShowPopup(InfoPopupScreens.Shops);
    }

    public void HideLotList()
    {
    }
}
