using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// The permanent buttons on the left side of the screen which allow switching between the most common screens.
/// </summary>
public class PermanentButtonsControl : MonoBehaviour
{
    [SerializeField]
    private GameEvent showInformationEvent;

    [SerializeField]
    private GameEvent showFinancesEvent;

    [SerializeField]
    private GameEvent showBuildingMenuEvent;

    private Button informationButton;

    private Button financesButton;

    private Button buildButton;

    private VisualElement buttonsContainer;

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();

        buttonsContainer = screen.rootVisualElement.Q<VisualElement>("Buttons");
        informationButton = buttonsContainer.Q<Button>("InformationButton");
        financesButton = buttonsContainer.Q<Button>("FinancesButton");
        buildButton = buttonsContainer.Q<Button>("BuildButton");

        informationButton.clicked += () => showInformationEvent.Raise();
        financesButton.clicked += () => showFinancesEvent.Raise();
        buildButton.clicked += () => showBuildingMenuEvent.Raise();
    }

    /// <summary>
    /// Hides the complete container. Used for the preparation phase where most of the buttons are not needed.
    /// </summary>
    public void HideButtons()
    {
        buttonsContainer.style.display = DisplayStyle.None;
    }

    /// <summary>
    /// Shows the buttons. Used when it is not the preparation phase.
    /// </summary>
    public void ShowButons()
    {
        buttonsContainer.style.display = DisplayStyle.Flex;
    }
}
