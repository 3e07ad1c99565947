/*
 * Shows or hides the destroyed-lot panel by switching the display style of the parent of
 * "LotDestroyedContainer", which is looked up once in Start.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DisplayDestroyedLotInformation : MonoBehaviour, IDisplayInformation
{
    VisualElement destroyedContainer;

    private void Start()
    {
        UIDocument document = GetComponentInParent<UIDocument>();

        destroyedContainer = document.rootVisualElement.Q<VisualElement>("LotDestroyedContainer");
    }

    public void Display()
    {
        destroyedContainer.parent.style.display = DisplayStyle.Flex;
    }

    public void Hide()
    {
        destroyedContainer.parent.style.display = DisplayStyle.None;
    }
}
