using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

public class LotListInfoScreen : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset lotInfoContainer;
    [SerializeField] private LotInformationList lotInformationList;
    [SerializeField] private VisualTreeAsset lotInfoTemplate;
    
    private InfoPopup infoPopup;
    
    private const string Invisible = "invisible";
    
    private ScrollView lotInformationScrollView;

    private void Start()
    {
        infoPopup = GetComponentInParent<InfoPopup>();
        var lotContainer = infoPopup.AddScreen(lotInfoContainer, InfoPopupScreens.Shops);
        lotInformationScrollView = lotContainer.Q<ScrollView>("LotInfoScrollView");
        
        lotInformationList.DataChanged.AddListener(Setup);
    }
    
    private void Setup()
    {
        // Clear all listed lots
        lotInformationScrollView.Clear();

        foreach (var lotInformation in lotInformationList.GetEntries())
        {
            var template = lotInfoTemplate.Instantiate();

            SetContractData(template, lotInformation.ContractData);
            lotInformation.ContractData.ContractChanged.AddListener(() => SetContractData(template, lotInformation.ContractData));
            lotInformation.ContractData.ContractLengthChanged.AddListener(() => SetContractLength(template, lotInformation.ContractData.ContractLength));
            SetMaintenanceLevel(template, lotInformation.MaintenanceLevel);
            lotInformation.ValueChanged.AddListener(() => SetMaintenanceLevel(template, lotInformation.MaintenanceLevel));
            template.Q<Label>("UpkeepLabel").text = lotInformation.Upkeep.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            template.Q<Label>("RentLabel").text = lotInformation.ContractData.Rent.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            template.Q<Label>("MaintenanceLabel").style.display = DisplayStyle.None;

            template.RegisterCallback<ClickEvent>(_ => 
            {
                lotInformation.LotSelected();
                infoPopup.ClosePopup();
            });

            lotInformationScrollView.Add(template);
        }
    }

    private void SetContractData(VisualElement template, ContractData contractData)
    {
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
        template.Q<VisualElement>("CurrentMaintenance").style.width = new Length(maintenanceLevel, LengthUnit.Percent);
    }

    public void ShowLotList()
    {
        infoPopup.ShowPopup(InfoPopupScreens.Shops);
    }

    public void HideLotList()
    {
    }
}
