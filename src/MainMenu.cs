/*
 * Wires the main menu: on Start it finds StartButton and QuitButton in the UIDocument and hooks
 * them to loading the TilemapTest scene or quitting the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class MainMenu : MonoBehaviour
{
    private void Start()
    {
        var uiDocument = GetComponent<UIDocument>();

        uiDocument.rootVisualElement.Q<Button>("StartButton").clicked += () =>
        {
            SceneManager.LoadScene("TilemapTest");
        };

        uiDocument.rootVisualElement.Q<Button>("QuitButton").clicked += () =>
        {
            Application.Quit();
        };
    }
}
