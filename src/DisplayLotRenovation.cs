using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Displays the renovation screen.
/// </summary>
public class DisplayLotRenovation : MonoBehaviour, IDisplayInformation
{
    private VisualElement renovationContainer;

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();
        renovationContainer = screen.rootVisualElement.Q<VisualElement>("RenovationContainer");
    }

    /// <summary>
    /// Shows the screen.
    /// </summary>
    public void Display()
    {
        renovationContainer.parent.style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Hides the screen.
    /// </summary>
    public void Hide()
    {
        renovationContainer.parent.style.display = DisplayStyle.None;
    }
}
