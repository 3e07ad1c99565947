/*
 * Shows a single end-of-game popup, either success or failure, and pauses the game while it is
 * open. Each Show method adds its template to the screen container, looks up the container element
 * by name, unhides it and hooks its restart button. The showsScreen flag makes whichever Show call
 * comes first win and turns every later call into a no-op. Restarting reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

[RequireComponent(typeof(ScreenContainer))]
public class FinishedGameScreen : MonoBehaviour
{
    [SerializeField]
    private VisualTreeAsset successTemplate;
    [SerializeField]
    private VisualTreeAsset failedTemplate;
    [SerializeField]
    private GameEvent pauseGameEvent;

    private ScreenContainer popupContainer;
    private const string Hidden = "hidden";
    private UIDocument document;
    private VisualElement successContainer;
    private VisualElement failureContainer;
    private bool showsScreen;

    private void Start()
    {
        // Both references are cached here, so the Show methods must not be called before Start has
        // run.
        document = GetComponent<UIDocument>();
        popupContainer = GetComponent<ScreenContainer>();
    }

    public void ShowSuccessScreen()
    {
        if (showsScreen)
        {
            return;
        }

        // The template is added before the lookup below so that its SuccessContainer can be found
        // under the document root.
        popupContainer.AddScreen(successTemplate);

        successContainer = document.rootVisualElement.Q<VisualElement>("SuccessContainer");
        popupContainer.ShowPopup(CloseScreen);
        // The container starts with the hidden class, so removing it is what makes the panel
        // visible.
        successContainer.RemoveFromClassList(Hidden);
        successContainer.Q<Button>("RestartButton").clicked += RestartGame;
        // Raised only after the panel is wired, so the screen is ready before the game pauses.
        pauseGameEvent.Raise();
        showsScreen = true;
    }

    public void ShowFailureScreen()
    {
        if (showsScreen)
        {
            return;
        }

        popupContainer.AddScreen(failedTemplate);

        failureContainer = document.rootVisualElement.Q<VisualElement>("FailureContainer");
        popupContainer.ShowPopup(CloseScreen);
        failureContainer.RemoveFromClassList(Hidden);
        failureContainer.Q<Button>("RestartButton").clicked += RestartGame;
        pauseGameEvent.Raise();
        showsScreen = true;
    }

    private void RestartGame()
    {
        // Reloading the current scene by build index resets all scene state for a new game.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void CloseScreen()
    {
    }
}
