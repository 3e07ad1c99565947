/*
 * Builds one purchase button per configured building and places the chosen building at the
 * position the screen was last displayed for. Start creates the buttons from a template in list
 * order, so button i belongs to placeableObjects[i]. CheckPrices relies on that pairing to enable
 * only affordable buttons whenever the money changes. Display records the target position, and a
 * click instantiates the building there, announces it through lotAddedEvent and charges its cost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Displays different building options to build on a certain position. Building is just an esample of the stuff that could be done here.
/// Replace the buildings in the inspector with buildable objects to have them shown here.
/// </summary>
public class DisplayUnassignedInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField]
    private FloatVariable mallMoney;

    [SerializeField]
    private TransactionData transactionData;

    [SerializeField]
    private VisualTreeAsset buttonTemplate;

    [SerializeField]
    private List<BuildingHandler> placeableObjects;

    [SerializeField]
    private Vector3GOEvent lotAddedEvent;

    private VisualElement unassignedContainer;

    private List<Button> createButtons = new();

    private Vector3Int selectedPosition;

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();
        unassignedContainer = screen.rootVisualElement.Q<VisualElement>("UnassignedContainer");

        foreach (BuildingHandler placeableObject in placeableObjects)
        {
            Button button = buttonTemplate.Instantiate().Q<Button>();

            // C0 without a culture argument formats the price using the current culture.
            button.text = placeableObject.ButtonDescription + "\n" + placeableObject.BuildingCosts.ToString("C0");
            button.clicked += () => CreateNewBuilding(placeableObject);

            unassignedContainer.Add(button);
            createButtons.Add(button);
        }

        mallMoney.valueChanged.AddListener(CheckPrices);
        CheckPrices();
    }

    private void OnDestroy()
    {
        mallMoney.valueChanged.RemoveListener(CheckPrices);
    }

    /// <summary>
    /// Shows the screen at the given position.
    /// </summary>
    /// <param name="selectedPosition"></param>
    public void Display(Vector3Int selectedPosition)
    {
        unassignedContainer.parent.style.display = DisplayStyle.Flex;
        this.selectedPosition = selectedPosition;
    }

    /// <summary>
    /// Hides the screen.
    /// </summary>
    public void Hide()
    {
        unassignedContainer.parent.style.display = DisplayStyle.None;
    }

    private void CreateNewBuilding(BuildingHandler building)
    {
        BuildingHandler newBuilding = Instantiate(building);
        List<Vector3Int> positions = new();
        positions.Add(selectedPosition);
        // The building covers only the selected cell and is set up with an offset of half a unit
        // downwards.
        newBuilding.GetComponent<BuildingHandler>().Setup(positions, selectedPosition, Vector3.down / 2);
        lotAddedEvent.Raise((selectedPosition, newBuilding.gameObject));
        // The cost is deducted after the building is placed and announced, and it is logged as a
        // negative construction transaction.
        mallMoney.Value -= building.BuildingCosts;
        transactionData.AddTransaction(TransactionType.Construction, building.BuildingCosts * -1);
    }

    private void CheckPrices()
    {
        for (int i = 0; i < createButtons.Count; i++)
        {
            // A cost equal to the money still enables the button; a cost of 1000 with 800 money
            // disables it.
            if (placeableObjects[i].BuildingCosts > mallMoney.Value)
            {
                createButtons[i].SetEnabled(false);
            }
            else
            {
                createButtons[i].SetEnabled(true);
            }
        }
    }
}
