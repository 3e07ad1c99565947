using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// One customer's name, preferred rating, shopping list and the plan of actions that walks them
/// through the mall, plus the shop and list entry they are currently heading for.
/// </summary>
public class CustomerData
{
    /// <summary>
    /// The customer's full name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The shop rating the customer prefers.
    /// </summary>
    public int PreferedRating { get; set; }

    /// <summary>
    /// The products the customer wants to buy, created empty.
    /// </summary>
    public List<ShoppingListEntry> ShoppingList { get; } = new List<ShoppingListEntry>();

    /// <summary>
    /// The actions still to run on the trip, in order, created empty.
    /// </summary>
    public Queue<UnityAction> ShoppingPlan { get; set; } = new Queue<UnityAction>();

    /// <summary>
    /// Invoked by the customer's controller when the shopping list, plan or current entry changes.
    /// </summary>
    public UnityEvent ShoppingListChangedEvent { get; } = new UnityEvent();

    /// <summary>
    /// The contract of the shop the customer is visiting, or null.
    /// </summary>
    public ContractData CurrentShop { get; set; }

    /// <summary>
    /// The shopping list entry the customer is buying now, or null.
    /// </summary>
    public ShoppingListEntry CurrentEntry { get; set; }
}
