/*
 * Shows a customer's name and shopping list, and rebuilds the list whenever the customer reports a
 * change. List rows come from an ObjectPool whose created elements are added to the container once
 * and stay there. Get and Release only toggle a "hidden" class. Start must run before Display to
 * cache the elements and build the pool. Display subscribes to the customer's change event and
 * Hide unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UIElements;

public class DisplayCustomerInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField] private VisualTreeAsset shoppingListEntryTemplate;

    [SerializeField] private Texture2D emptyCheckmark;
    [SerializeField] private Texture2D filledCheckmark;
    [SerializeField] private Texture2D emptyHeart;
    [SerializeField] private Texture2D filledHeart;
    [SerializeField] private Texture2D curios;

    private VisualElement customerInfoContainer;
    private Label nameLabel;

    private Label budgetLabel;
    private VisualElement shoppingListContainer;

    private CustomerData currentCustomerData;
    private ObjectPool<VisualElement> entryPool;

    private bool displayed = false;

    private const string Hidden = "hidden";

    private void Start()
    {
        UIDocument document = GetComponentInParent<UIDocument>();

        customerInfoContainer = document.rootVisualElement.Q<VisualElement>("CustomerInfoContainer");
        nameLabel = customerInfoContainer.Q<Label>("Name");

        budgetLabel = customerInfoContainer.Q<Label>("Budget");
        shoppingListContainer = customerInfoContainer.Q<VisualElement>("ShoppingList");

        // The final false turns off the pool's double-release check, so UpdateShoppingList itself
        // skips elements that are already hidden.
        entryPool = new ObjectPool<VisualElement>(CreateEntryElement, GetEntryElement, ReleaseEntryElement, DeleteEntryElement, false);
    }

    public void Display(CustomerData customerData)
    {
        currentCustomerData = customerData;
        customerInfoContainer.parent.style.display = DisplayStyle.Flex;
        nameLabel.text = customerData.Name;
        // Called before displayed is set; UpdateShoppingList does not check that flag.
        UpdateShoppingList();

        displayed = true;
        customerData.ShoppingListChangedEvent.AddListener(UpdateShoppingList);
        // The satisfaction bar is set to 50 on each Display rather than from the customer's data.
        customerInfoContainer.Q<SatisfactionBar>().SetSatisfaction(50);
    }

    public void Hide()
    {
        customerInfoContainer.parent.style.display = DisplayStyle.None;

        currentCustomerData?.ShoppingListChangedEvent.RemoveListener(UpdateShoppingList);
        displayed = false;
    }

    private void UpdateShoppingList()
    {
        // Releases every visible row; hidden rows are already in the pool, and skipping them
        // avoids releasing twice.
        foreach (VisualElement container in shoppingListContainer.Children())
        {
            if (container.ClassListContains(Hidden)) continue;
            entryPool.Release(container);
        }

        List<ShoppingListEntry> shoppingList = currentCustomerData.ShoppingList;
        ShoppingListEntry currentEntry = currentCustomerData.CurrentEntry;
        // Each row starts from defaults (empty checkmark, black name and icon tint) before the
        // branches below change it.
        foreach (ShoppingListEntry entry in shoppingList)
        {
            VisualElement entryContainer = entryPool.Get();
            ProductData productData = entry.ProductData;
            VisualElement checkMark = entryContainer.Q<VisualElement>("Checkmark");
            checkMark.style.backgroundImage = emptyCheckmark;
            Label nameLabel = entryContainer.Q<Label>("Name");
            nameLabel.text = productData.name;
            nameLabel.style.color = new Color(0, 0, 0);
            VisualElement priorityIcon = entryContainer.Q<VisualElement>("Icon");
            priorityIcon.style.unityBackgroundImageTintColor = new Color(0, 0, 0);

            // Branch order decides the look: visited beats current, current beats Curious, e.g. a
            // visited current entry is struck through, not bold.
            if (entry.Visited)
            {
                checkMark.style.backgroundImage = filledCheckmark;
                 // Uses the rich-text <s> tag to strike through the name.
                 nameLabel.text = $"<s>{productData.name}</s>";
            }
            else if (entry == currentEntry)
            {
                // Nothing in this loop sets the weight back to normal; ReleaseEntryElement does
                // that when the row returns to the pool.
                nameLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            }
            else if (entry.ShoppingPriority == ShoppingPriority.Curious)
            {
                checkMark.style.backgroundImage = curios;
                nameLabel.style.color = new Color(0.6f, 0.6f, 0.6f);
                priorityIcon.style.unityBackgroundImageTintColor = new Color(0.6f, 0.6f, 0.6f);
            }

            // Moves the row to the end of the container, so visible rows end up in shopping-list
            // order wherever the pooled element sat.
            entryContainer.BringToFront();
        }
    }

    private VisualElement CreateEntryElement()
    {
        TemplateContainer element = shoppingListEntryTemplate.Instantiate();
        // New elements are parented at once and start hidden; GetEntryElement then unhides them.
        element.AddToClassList(Hidden);
        shoppingListContainer.Add(element);
        return element;
    }

    private void GetEntryElement(VisualElement element)
    {
        element.RemoveFromClassList(Hidden);
    }

    private void ReleaseEntryElement(VisualElement element)
    {
        element.AddToClassList(Hidden);
        VisualElement nameLabel = element.Q<Label>("Name");
        nameLabel.style.unityFontStyleAndWeight = FontStyle.Normal;
        nameLabel.style.color = new Color(0, 0, 0);
    }

    private void DeleteEntryElement(VisualElement element)
    {
        // The only place a row leaves the container, used when the pool discards an element.
        element.RemoveFromHierarchy();
    }
}
