using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     Handles the satisfaction level of the mall.
///     It's a ScriptableObject
/// </summary>
[CreateAssetMenu(menuName = "Variables/CustomersSatisfaction")]
public class CustomersSatisfaction : ScriptableObject
{
    private float _overallSatisfaction;
    private CircularBuffer<CustomerSurvey> customerSurveys;

    private float scenerySatisfaction;
    private float shoppingListSatisfaction;
    private float needsSatisfaction;

    public float OverallSatisfaction
    {
        get => _overallSatisfaction;
        private set
        {
            _overallSatisfaction = value;
            OverallCustomerSatisfactionChanged.Invoke();
        }
    }

    public UnityEvent OverallCustomerSatisfactionChanged { get; private set; }

    public float ShoppingListSatisfaction => shoppingListSatisfaction;

    /// <summary>
    ///     Is used for adding a new customer review.
    /// </summary>
    /// <param name="shoppingList">How good/bad the shopping list was.</param>
    /// <param name="needs">How good the customer could fulfill the needs.</param>
    /// <param name="scenery">How the surrounding of the mall is.</param>
    public void AddCustomerSatisfaction(float shoppingList, float needs, float scenery)
    {
        customerSurveys.PushBack(new CustomerSurvey(shoppingList, needs, scenery));
        CalculateMallSatisfaction();
    }

    /// <summary>
    ///     Calculates the average level of each category and then an average of every category.
    /// </summary>
    private void CalculateMallSatisfaction()
    {
        shoppingListSatisfaction = 0;
        needsSatisfaction = 0;
        scenerySatisfaction = 0;

        foreach (var customerSurvey in customerSurveys)
        {
            shoppingListSatisfaction += customerSurvey.ShoppingListSatisfaction;
            needsSatisfaction += customerSurvey.NeedsSatisfaction;
            scenerySatisfaction += customerSurvey.ScenerySatisfaction;
        }

        shoppingListSatisfaction /= customerSurveys.Size;
        needsSatisfaction /= customerSurveys.Size;
        scenerySatisfaction /= customerSurveys.Size;

        OverallSatisfaction = (shoppingListSatisfaction + needsSatisfaction + scenerySatisfaction) / 3;
    }

    private void OnEnable()
    {
        customerSurveys = new CircularBuffer<CustomerSurvey>(10);
        OverallCustomerSatisfactionChanged = new UnityEvent();
        OverallSatisfaction = 1;
    }

    /// <summary>
    ///     Holds data for a single customer review.
    /// </summary>
    private readonly struct CustomerSurvey
    {
        public CustomerSurvey(float shoppingList, float needs, float scenery)
        {
            ShoppingListSatisfaction = shoppingList;
            NeedsSatisfaction = needs;
            ScenerySatisfaction = scenery;
        }

        public float ShoppingListSatisfaction { get; }
        public float NeedsSatisfaction { get; }
        public float ScenerySatisfaction { get; }
    }
}
