using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// This toggles the active panel. The active panel shows a warning that the player needs to place new buildings.
/// This class also toggles the background for the available contracts to easily distinguish if the player can click on a building.
/// </summary>
public class ActivePanelToggle : MonoBehaviour
{
    private VisualElement activePanel;
    private VisualElement container;

    private const string backgroundClass = "mainBlueBackground";

    private void Start()
    {
        var document = GetComponent<UIDocument>();
        activePanel  = document.rootVisualElement.Q<VisualElement>("ActivePanel");
        container =  document.rootVisualElement.Q<VisualElement>("Container");
    }

    public void ShowPanel()
    {
        activePanel.style.display = DisplayStyle.Flex;
        container.ToggleInClassList(backgroundClass);
    }

    public void HidePanel()
    {
        activePanel.style.display = DisplayStyle.None;
        container.ToggleInClassList(backgroundClass);
    }
}
