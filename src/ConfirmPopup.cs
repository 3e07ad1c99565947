/*
 * Shows a modal yes/no dialog. ShowConfirmPopup sets the text, pauses the game and displays the
 * container. Either button raises confirmEvent with the answer, then hides the container and
 * resumes the game.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ConfirmPopup : MonoBehaviour
{
    [SerializeField] private BoolEvent confirmEvent;
    
    [Header("Game State Events")]
    [SerializeField] private GameEvent pauseGameEvent;
    [SerializeField] private GameEvent resumeGameEvent;

    private VisualElement container;
    private Label descriptionLabel;
    private Button yesButton;
    private Button noButton;


    /// <summary>
    /// Elements are looked up in Awake, so they exist before Start hides the container and
    /// subscribes to the buttons.
    /// </summary>
    private void Awake()
    {
        var document = GetComponent<UIDocument>();
        
        container = document.rootVisualElement.Q<VisualElement>("Container");
        descriptionLabel = container.Q<Label>("DescriptionLabel");
        yesButton = container.Q<Button>("YesButton");
        noButton = container.Q<Button>("NoButton");
    }

    private void Start()
    {
        container.style.display = DisplayStyle.None;
        yesButton.clicked += YesClicked;
        noButton.clicked += NoClicked;
    }

    public void ShowConfirmPopup(string text)
    {
        descriptionLabel.text = text;
        pauseGameEvent.Raise();
        
        container.style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// The answer is raised before the resume event.
    /// </summary>
    private void YesClicked()
    {
        confirmEvent.Raise(true);
        ResumeGame();
    }
    private void NoClicked()
    {
        confirmEvent.Raise(false);
        ResumeGame();
    }

    private void ResumeGame()
    {
        container.style.display = DisplayStyle.None;
        resumeGameEvent.Raise();
    }
}
