/*
 * Shows an empty lot's panel in one of three modes, chosen by the Display overload: a no-offers
 * note, an offers section whose button raises an event with the given offers, or a
 * realtor-and-build section that stores the shop size. The realtor button raises an event with
 * that stored size, and the edit button raises the building-mode event. Hide hides all sections
 * and detaches the offers callback. EnableScreen reopens the realtor mode with the last stored
 * size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class DisplayEmptyInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField] private OfferDataListEvent showOffersEvent;
    [SerializeField] private IntEvent showRealtorScreen;
    [SerializeField] private GameEvent enterLotBuildingModeEvent;

    private VisualElement emptyInfoContainer;

    private VisualElement availableOffersContainer;
    private VisualElement noOffersContainer;
    private VisualElement realtorContainer;
    private VisualElement buildContainer;

    private EventCallback<ClickEvent> seeOffersEvent;

    private int shopSize;

    void Start()
    {
        UIDocument document = GetComponentInParent<UIDocument>();

        emptyInfoContainer = document.rootVisualElement.Q<VisualElement>("EmptyInfoContainer");

        availableOffersContainer = emptyInfoContainer.Q<VisualElement>("AvailableOffersContainer");
        noOffersContainer = emptyInfoContainer.Q<VisualElement>("NoOffersContainer");
        realtorContainer = emptyInfoContainer.Q<VisualElement>("RealtorContainer");
        buildContainer = emptyInfoContainer.Q<VisualElement>("BuildContainer");

        availableOffersContainer.style.display = DisplayStyle.None;
        noOffersContainer.style.display = DisplayStyle.None;
        
        // The lambda reads shopSize at click time, so it sends the value from the latest
        // Display(int).
        emptyInfoContainer.Q<Button>("OrderRealtorButton").clicked += () => showRealtorScreen.Raise(shopSize);
        buildContainer.Q<Button>("EditButton").clicked += () => enterLotBuildingModeEvent.Raise();
    }

    public void Display()
    {
        emptyInfoContainer.parent.style.display = DisplayStyle.Flex;
        noOffersContainer.style.display = DisplayStyle.Flex;
    }

    public void Display(List<OfferData> offers)
    {
        emptyInfoContainer.parent.style.display = DisplayStyle.Flex;
        availableOffersContainer.style.display = DisplayStyle.Flex;

        // Kept in a field so Hide can unregister the same delegate; it captures this call's offer
        // list.
        seeOffersEvent = _ => showOffersEvent.Raise(offers);

        emptyInfoContainer.Q<Button>("SeeOffersButton").RegisterCallback<ClickEvent>(seeOffersEvent);
    }

    public void Display(int shopSize)
    {
        // Each overload only turns its own sections on; only Hide turns them off, so sections from
        // earlier calls stay visible until then.
        emptyInfoContainer.parent.style.display = DisplayStyle.Flex;
        realtorContainer.style.display = DisplayStyle.Flex;
        this.shopSize = shopSize;
        buildContainer.style.display = DisplayStyle.Flex;
    }

    public void Hide()
    {
        emptyInfoContainer.Q<Button>("SeeOffersButton").UnregisterCallback<ClickEvent>(seeOffersEvent);

        noOffersContainer.style.display = DisplayStyle.None;
        availableOffersContainer.style.display = DisplayStyle.None;
        realtorContainer.style.display = DisplayStyle.None;
        emptyInfoContainer.parent.style.display = DisplayStyle.None;
        buildContainer.style.display = DisplayStyle.None;
    }

    public void EnableScreen()
    {
        // Reuses the last stored size, which is 0 if Display(int) has never run.
        Display(shopSize);
    }
}
