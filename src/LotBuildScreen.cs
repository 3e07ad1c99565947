/*
 * Runs the lot build menu built with UI Toolkit. Start looks up the elements under BuildContainer
 * and wires the buttons to events; expand, release and door act as exclusive tools marked by the
 * "selected" class. Validity, price and mall money arrive through events and each change re-runs
 * CheckConfirmButton, which enables confirming only when all three checks pass. Opening the menu
 * pauses the game and turns build mode on; confirming or closing hides it, turns build mode off
 * and resumes.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class LotBuildScreen : MonoBehaviour
{
    [SerializeField] private FloatVariable mallMoney;
    [SerializeField] private BoolVariable buildMode;
    
    [Header("Time control")]
    [SerializeField] private GameEvent pauseGameEvent;
    [SerializeField] private GameEvent resumeGameEvent;
    
    [Header("Build menu")]
    [SerializeField] private GameEvent expandSelectedLot;
    [SerializeField] private GameEvent releaseSelectedLot;
    [SerializeField] private GameEvent setDoor;
    [SerializeField] private GameEvent confirmBuildSelectedLot;
    [SerializeField] private GameEvent leaveLotBuildMode;
    
    [SerializeField] private BoolEvent validBuildingChanged;
    [SerializeField] private BoolEvent validDoorChanged;
    
    [SerializeField] private FloatEvent buildingPriceChanged;
    
    private VisualElement buildContainer;
    
    private Button expandButton;
    private Button releaseButton;
    private Button doorButton;
    private Button confirmBuildButton;
    
    private Label priceLabel;
    private Label noConfirmLabel;
    
    private bool validBuilding;
    /// <summary>
    /// Starts true; validBuilding starts false until ShowLotBuildMenu resets both.
    /// </summary>
    private bool validDoor = true;
    private float currentBuildingPrice;
    
    /// <summary>
    /// USS class marking the active build tool.
    /// </summary>
    private const string selected = "selected";

    private void Start()
    {
        // Needs a UIDocument on this object or a parent.
        var buildDocument = GetComponentInParent<UIDocument>();
        
        buildContainer = buildDocument.rootVisualElement.Q<VisualElement>("BuildContainer");
        
        priceLabel = buildContainer.Q<Label>("PriceLabel");
        noConfirmLabel = buildContainer.Q<Label>("NoConfirmLabel");
        
        expandButton = buildContainer.Q<Button>("ExpandButton");
        expandButton.clicked += () =>
        {
            // Exactly one tool carries the selected class after each click.
            expandButton.AddToClassList(selected);
            releaseButton.RemoveFromClassList(selected);
            doorButton.RemoveFromClassList(selected);
            expandSelectedLot.Raise();
        };
        
        releaseButton = buildContainer.Q<Button>("ReleaseButton");
        releaseButton.clicked += () =>
        {
            releaseButton.AddToClassList(selected);
            expandButton.RemoveFromClassList(selected);
            doorButton.RemoveFromClassList(selected);
            releaseSelectedLot.Raise();
        };
        
        doorButton = buildContainer.Q<Button>("DoorButton");
        doorButton.clicked += () =>
        {
            doorButton.AddToClassList(selected);
            expandButton.RemoveFromClassList(selected);
            releaseButton.RemoveFromClassList(selected);
            setDoor.Raise();
        };
        
        confirmBuildButton = buildContainer.Q<Button>("ConfirmButton");
        confirmBuildButton.clicked += () =>
        {
            // Confirm is raised before leave, so the build is committed before build mode ends;
            // the close button below runs the same steps without confirm.
            buildMode.Value = false;
            confirmBuildSelectedLot.Raise();
            leaveLotBuildMode.Raise();
            buildContainer.style.display = DisplayStyle.None;
            resumeGameEvent.Raise();
        };

        var close = buildContainer.Q<Button>("CloseButton");
        close.clicked += () =>
        {
            buildMode.Value = false;
            leaveLotBuildMode.Raise();
            buildContainer.style.display = DisplayStyle.None;
            resumeGameEvent.Raise();
        };
        
        validBuildingChanged.RegisterListener(valid =>
        {
            validBuilding = valid;
            CheckConfirmButton();
        });

        validDoorChanged.RegisterListener(valid =>
        {
            validDoor = valid;
            CheckConfirmButton();
        });
        
        buildingPriceChanged.RegisterListener(price =>
        {
            currentBuildingPrice = price;
            // C0 formats as whole currency units in the current culture.
            priceLabel.text = price.ToString("C0");
            CheckConfirmButton();
        });
        
        // Money changes re-check affordability; this listener is removed in OnDestroy.
        mallMoney.valueChanged.AddListener(CheckConfirmButton);
    }

    private void OnDestroy()
    {
        mallMoney.valueChanged.RemoveListener(CheckConfirmButton);
    }
    
    public void ShowLotBuildMenu()
    {
        buildContainer.style.display = DisplayStyle.Flex;
        buildMode.Value = true;
        
        // Resets price, validity and tool highlight for every opening, since values from the last
        // session stay in the fields.
        priceLabel.text = 0.ToString("C0");
        pauseGameEvent.Raise();
        
        validBuilding = true;
        validDoor = true;
        currentBuildingPrice = 0;
        CheckConfirmButton();
        
        expandButton.RemoveFromClassList(selected);
        releaseButton.RemoveFromClassList(selected);
        doorButton.RemoveFromClassList(selected);
    }

    /// <summary>
    /// Shows one reason at a time, in this priority: contiguity, money, door. Example: valid shape,
    /// price 2500, mall money 2000 shows the money message and disables confirm; at price 2000 it
    /// is affordable, since equality passes.
    /// </summary>
    private void CheckConfirmButton()
    {
        if (!validBuilding)
        {
            noConfirmLabel.style.visibility = Visibility.Visible;
            noConfirmLabel.text = "This shop is\nnot contiguous";
        }
        else if (currentBuildingPrice > mallMoney.Value)
        {
            noConfirmLabel.style.visibility = Visibility.Visible;
            noConfirmLabel.text = "You don't have\nenough money";
        }
        else if (!validDoor)
        {
            noConfirmLabel.style.visibility = Visibility.Visible;
            noConfirmLabel.text = "This lot has\nno correct door";
        }
        else
        {
            noConfirmLabel.style.visibility = Visibility.Hidden;
        }
        
        // Uses the same three checks as the messages, so confirm is enabled exactly when the label
        // is hidden.
        confirmBuildButton.SetEnabled(validBuilding && validDoor && currentBuildingPrice <= mallMoney.Value);
    }
}
