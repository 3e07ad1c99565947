using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Displays a screen showing that a lot cannot be placed at a certain position.
/// </summary>
public class DisplayLotUnplaceable : MonoBehaviour, IDisplayInformation
{
    private VisualElement unplaceableContainer;

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();
        unplaceableContainer = screen.rootVisualElement.Q<VisualElement>("UnplaceableContainer");
    }

    /// <summary>
    /// Shows the information.
    /// </summary>
    public void Display()
    {
        unplaceableContainer.parent.style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Hides the information.
    /// </summary>
    public void Hide()
    {
        unplaceableContainer.parent.style.display = DisplayStyle.None;
    }
}
