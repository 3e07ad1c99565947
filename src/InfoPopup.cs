/*
 * Builds a tabbed popup inside the shared ScreenContainer. On Awake it adds its own template to
 * the container, then other components register tab screens through AddScreen, and Start wires the
 * four tab buttons so that a click shows the matching screen. ShowPopup opens the container first
 * and then selects a screen. ShowScreen hides every registered screen and clears every tab's
 * selection before revealing one, so only the chosen screen and tab end up visible and selected.
 * Visibility and selection are driven purely by the "hidden" and "selected" USS classes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class InfoPopup : MonoBehaviour
{
    UIDocument document;
    [SerializeField] VisualTreeAsset infoPopupTemplate;
    ScreenContainer screenContainer;
    VisualElement container;
    VisualElement tabsContainer;
    Dictionary<InfoPopupScreens, VisualElement> screens;
    Dictionary<InfoPopupScreens, Button> tabButtons;
    const string Hidden = "hidden";
    const string Selected = "selected";

    private void Awake()
    {
        screens = new Dictionary<InfoPopupScreens, VisualElement>();
        tabButtons = new Dictionary<InfoPopupScreens, Button>();
        screenContainer = GetComponent<ScreenContainer>();
        document = GetComponent<UIDocument>();
        screenContainer.AddScreen(infoPopupTemplate);
        // This query runs after screenContainer.AddScreen because the InfoPopup element only
        // exists in the tree once the template has been inserted.
        container = document.rootVisualElement.Q<VisualElement>("InfoPopup");
    }

    private void Start()
    {
        tabsContainer = document.rootVisualElement.Q<VisualElement>("Tabs");
        tabButtons.Add(InfoPopupScreens.Overview, tabsContainer.Q<Button>("OverviewButton"));
        tabsContainer.Q<Button>("OverviewButton").clicked += () => ShowScreen(InfoPopupScreens.Overview);
        tabButtons.Add(InfoPopupScreens.Finances, tabsContainer.Q<Button>("FinancesButton"));
        tabsContainer.Q<Button>("FinancesButton").clicked += () => ShowScreen(InfoPopupScreens.Finances);
        tabButtons.Add(InfoPopupScreens.Marketing, tabsContainer.Q<Button>("MarketingButton"));
        tabsContainer.Q<Button>("MarketingButton").clicked += () => ShowScreen(InfoPopupScreens.Marketing);
        tabButtons.Add(InfoPopupScreens.Shops, tabsContainer.Q<Button>("ShopsButton"));
        tabsContainer.Q<Button>("ShopsButton").clicked += () => ShowScreen(InfoPopupScreens.Shops);
    }

    /// <summary>
    /// Inserting at index 0 places each new screen before the existing children. Dictionary.Add
    /// throws if the same screenType is registered twice. Callers must run after Awake, since
    /// container and screens are created there.
    /// </summary>
    public TemplateContainer AddScreen(VisualTreeAsset screen, InfoPopupScreens screenType)
    {
        var screenInstance = screen.Instantiate();
        container.Insert(0, screenInstance);
        screens.Add(screenType, screenInstance);
        return screenInstance;
    }

    public void ShowPopup(InfoPopupScreens screenType)
    {
        screenContainer.ShowPopup(OnScreenClose);
        ShowScreen(screenType);
    }
    public void ShowScreen(InfoPopupScreens screenType)
    {
        HideScreens();
        // Throws KeyNotFoundException if no screen was registered for this type or if it is not
        // one of the four tabs wired in Start.
        screens[screenType].RemoveFromClassList(Hidden);
        tabButtons[screenType].AddToClassList(Selected);
    }

    private void HideScreens()
    {
        foreach(var screen in screens.Values)
        {
            screen.AddToClassList(Hidden);
        }
        foreach(var tab in tabButtons.Values)
        {
            tab.RemoveFromClassList(Selected);
        }
    }

    public void ClosePopup()
    {
        screenContainer.ClosePopup();
    }

    /// <summary>
    /// This is passed to ScreenContainer as the close callback, so closing the popup runs nothing
    /// extra here.
    /// </summary>
    private void OnScreenClose()
    {
    }
}
