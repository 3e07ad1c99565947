/*
 * Drives the pause menu: ShowPauseMenu makes the container visible and raises pauseGame, and the
 * Continue button hides it again and raises resumeGame. Start wires the buttons, leaves Save
 * disabled, lets the other buttons load the "MainMenu" scene or quit, and sizes a render texture
 * to the main camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private GameEvent pauseGame;
    [SerializeField]
    private GameEvent resumeGame;
    [SerializeField]
    private RenderTexture renderTexture;

    private VisualElement pauseMenuContainer;

    private void Start()
    {
        UIDocument uiDocument = GetComponent<UIDocument>();
        pauseMenuContainer = uiDocument.rootVisualElement.Q<VisualElement>("PauseMenuContainer");
        VisualElement menuButtons = uiDocument.rootVisualElement.Q<VisualElement>("ButtonsContainer");

        Button continueButton = menuButtons.Q<Button>("ContinueButton");
        continueButton.clicked += ResumeGame;

        Button saveButton = menuButtons.Q<Button>("SaveButton");
        saveButton.SetEnabled(false);

        Button mainMenuButton = menuButtons.Q<Button>("MainMenuButton");
        mainMenuButton.clicked += () => SceneManager.LoadScene("MainMenu");

        Button quitButton = menuButtons.Q<Button>("QuitButton");
        quitButton.clicked += QuitGame;

        // Release frees the texture's GPU resources so its width and height can be changed, and
        // Unity recreates it at the new size the next time it is used.
        renderTexture.Release();
        renderTexture.width = Camera.main.pixelWidth;
        renderTexture.height = Camera.main.pixelHeight;
    }

    public void ShowPauseMenu()
    {
        pauseMenuContainer.style.display = DisplayStyle.Flex;
        pauseGame.Raise();
    }

    private void ResumeGame()
    {
        pauseMenuContainer.style.display = DisplayStyle.None;
        resumeGame.Raise();
    }

    private void QuitGame()
    {
        Application.Quit();
    }
}
