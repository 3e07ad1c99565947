/*
 * Hosts modal popups in a shared UI element named Container and pauses the game while one is open.
 * ShowPopup shows the container, registers one click handler on both the close button and the
 * container, stores the caller's close callback and raises the pause event. ClosePopup reverses
 * these steps and raises the resume event. The windowOpen flag mirrors whether the popup is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class ScreenContainer : MonoBehaviour
{
    [SerializeField] GameEvent pauseGameEvent;
    [SerializeField] GameEvent resumeGameEvent;

    /// <summary>
    /// The document and container are looked up again on each access rather than cached.
    /// </summary>
    UIDocument Document => GetComponent<UIDocument>();
    VisualElement Container => Document.rootVisualElement.Q<VisualElement>("Container");

    [SerializeField] BoolVariable windowOpen;
    [SerializeField] BoolVariable handledClick;
    Button closeButton;
    UnityAction onClosePopup;
    EventCallback<ClickEvent> closeEvent;

    void Awake()
    {
        closeButton = Container.Q<Button>("CloseButton");
        Container.style.display = DisplayStyle.None;
        closeEvent = new EventCallback<ClickEvent>(ClosePopup);
    }

    public void AddScreen(VisualTreeAsset screen)
    {
        var screenInstance = screen.Instantiate();
        Container.Insert(0, screenInstance);
    }

    public void ShowPopup(UnityAction callback)
    {
        // A ShowPopup call while the popup is already open is ignored, so the first caller's
        // callback stays in place.
        if(Container.style.display == DisplayStyle.Flex)
            return;
        windowOpen.Value = true;
        Container.style.display = DisplayStyle.Flex;
        closeButton.RegisterCallback(closeEvent);
        Container.RegisterCallback(closeEvent);
        onClosePopup = callback;
        pauseGameEvent.Raise();
    }

    public void ClosePopup(ClickEvent evt = null)
    {
        if(evt != null)
            if(evt.propagationPhase != PropagationPhase.AtTarget)
                return;
        // When handledClick is set, the popup stays open for this click.
        if(handledClick.Value)
            return;
        windowOpen.Value = false;
        onClosePopup();
        Container.style.display = DisplayStyle.None;
        closeButton.UnregisterCallback(closeEvent);
        Container.UnregisterCallback(closeEvent);
        resumeGameEvent.Raise();
    }
}
