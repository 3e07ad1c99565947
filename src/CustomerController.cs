/*
 * Drives one mall customer from arrival to departure. Start builds a random shopping list sorted
 * by priority and has PlanTrip turn it into a queue of actions: walk to the mall, visit a shop per
 * product, then leave. LateUpdate checks whether the current target has been reached and,
 * depending on the state, runs the next queued action, starts the in-shop coroutine or ends the
 * visit. ContractExpired rebuilds the queue, and pulls the customer out of the affected shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomerController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private LotInformationList lotInformationList;
    [SerializeField]
    private ShopDataList availableShops;
    [SerializeField]
    private List<Sprite> characterSprites;

    [SerializeField]
    private CustomerDataEvent showCustomerEvent;
    [SerializeField]
    private GameObjectVariable selectedObject;

    [SerializeField]
    private TransactionData transactionData;
    [SerializeField]
    private FloatVariable mallMoney;
    [SerializeField]
    private CustomersSatisfaction customersSatisfaction;

    public Car Car { private get; set; }
    public CustomerData CustomerData { private get; set; }

    private NavMeshAgent agent;
    private Vector3 mallEntryPosition;

    private enum CustomerState { Arriving, Shopping, Leaving, Left }
    private CustomerState customerState;

    private Vector3 currentTarget;
    private Coroutine enterShopCoroutine;

    private void Start()
    {
        this.agent = GetComponent<NavMeshAgent>();
        this.agent.updateRotation = false;
        this.agent.updateUpAxis = false;

        this.mallEntryPosition = GameObject.FindGameObjectsWithTag("Respawn")[0].transform.position;

        // Generate shopping list
        List<ProductData> products = this.availableShops.GetAvailableProducts();
        // The int overload excludes the upper bound, so with 5 products this picks 2 to 5 of them.
        int numberOfCustomerProducts = UnityEngine.Random.Range(2, products.Count + 1);
        // Ordering by fresh GUIDs shuffles the products, so Take picks a random subset.
        foreach (ProductData product in products.AsEnumerable().OrderBy((n) => Guid.NewGuid()).Take(numberOfCustomerProducts))
        {
            // Picks an index over every ShoppingPriority value, giving each value the same chance.
            int priorityIndex = UnityEngine.Random.Range(0, Enum.GetNames(typeof(ShoppingPriority)).Length);
            ShoppingPriority priority = (ShoppingPriority)Enum.GetValues(typeof(ShoppingPriority)).GetValue(priorityIndex);
            this.CustomerData.ShoppingList.Add(new ShoppingListEntry(product, priority));
        }

        // Sorts ascending by the enum's integer value, so lower values come first and PlanTrip
        // meets them first.
        this.CustomerData.ShoppingList.Sort((x, y) => (int)x.ShoppingPriority - (int)y.ShoppingPriority);

        PlanTrip();
        // In the Arriving state the first queued action is ArriveAtMall, which sets the first
        // walking target.
        this.CustomerData.ShoppingPlan.Dequeue()();

        Sprite characterSprite = characterSprites[UnityEngine.Random.Range(0, characterSprites.Count)];
        GetComponent<SpriteRenderer>().sprite = characterSprite;
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        this.selectedObject.Value = this.gameObject;
        this.showCustomerEvent.Raise(this.CustomerData);
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        // When releasing he mouse button, OnPointerUp will we called
    }

    // Gotta use LateUpdate because pathfinding objects are initialized in Start function
    void LateUpdate()
    {
        // Dequeue new actions
        if (this.customerState == CustomerState.Left)
        {
            return;
        }

        // The 0.8 unit threshold below counts as arrival, since the agent may stop short of the
        // exact point.
        var distanceToTarget = Vector3.Distance(this.currentTarget, this.transform.position);
        // Check we actually have a valid path and check if we arrived at our target
        if (this.agent.hasPath && distanceToTarget < 0.8f)
        {
            if (this.customerState == CustomerState.Leaving)
            {
                // Marking the state Left makes later frames return early, so this block runs once;
                // the object is hidden now and destroyed two seconds later.
                StartCoroutine(Car.ReleaseCar());
                GetComponent<SpriteRenderer>().enabled = false;
                Destroy(this.gameObject, 2f);
                this.customerState = CustomerState.Left;
                this.customersSatisfaction.AddCustomerSatisfaction(this.VisitedShoppingListRatio(), 1.0f, 1f);
            }
            // If we arrived at the mall entrance or shop entrance, then start the new coroutine
            else if (this.customerState == CustomerState.Shopping)
            {
                this.enterShopCoroutine = StartCoroutine(EnterShop());
            }
            else
            {
                // Arriving at the mall entrance: the next action is either a shop visit or
                // leaving.
                this.CustomerData.ShoppingPlan.Dequeue()();
            }
        }
    }

    public void PlanTrip()
    {
        // Once leaving, the plan is not rebuilt, so the walk back to the car is not replaced.
        if (this.customerState == CustomerState.Leaving)
        {
            return;
        }

        // The queue is rebuilt from scratch each call, so any action not yet run is discarded.
        this.CustomerData.ShoppingPlan = new Queue<UnityAction>();

        // If arriving, start with making a plan for getting to the building
        if (this.customerState == CustomerState.Arriving)
        {
            this.CustomerData.ShoppingPlan.Enqueue(ArriveAtMall);
        }

        foreach (ShoppingListEntry entry in this.CustomerData.ShoppingList)
        {
            // the entry under way is not queued again while its shop still runs
            if (entry.Visited || entry == this.CustomerData.CurrentEntry && this.CustomerData.CurrentShop.ShopData)
            {
                continue;
            }

            // Because the list is sorted by priority value, every entry after the first Curious
            // one is also skipped.
            if (entry.ShoppingPriority == ShoppingPriority.Curious)
            {
                break;
            }

            // Find a shop that sells the product
            foreach (LotInformation lotInformation in this.lotInformationList.GetEntries())
            {
                // Only the first lot that sells the product is used; a product no lot sells gets
                // no action.
                if (lotInformation.SellsProduct(entry.ProductData))
                {
                    this.CustomerData.ShoppingPlan.Enqueue(() => VisitShop(entry, lotInformation.ContractData, lotInformation.Entrance));
                    break;
                }
            }
        }

        // Leaving is always the last action, whatever else was planned.
        this.CustomerData.ShoppingPlan.Enqueue(LeaveMall);
        this.CustomerData.ShoppingListChangedEvent.Invoke();
    }

    public void ContractExpired(ContractData contract)
    {
        // Plan new trip when the contract expires
        this.PlanTrip();

        // Only the customer whose current shop matches the expired contract needs to move; others
        // just get the new plan.
        if (this.CustomerData.CurrentShop != null && this.CustomerData.CurrentShop.Equals(contract))
        {
            // If the customer is in the shop coroutine, stop the shop coroutine and place it on the street outside the contract
            if (this.enterShopCoroutine != null)
            {
                Debug.Log("Placed on street", this);
                // Putting the customer back at the entrance and re-enabling the agent undoes what
                // EnterShop did before its wait.
                transform.position = this.currentTarget;
                this.agent.enabled = true;
                StopCoroutine(this.enterShopCoroutine);
                this.enterShopCoroutine = null;
                Debug.Log("Stopping coroutine", this);
            }

            // If the customer has  the contract as it's destination, then start the next action in the shopping plan
            Debug.Log("Dequeing new plan", this);
            // The rebuilt plan always ends with LeaveMall unless the customer was already leaving,
            // so the queue can be empty here.
            if (this.CustomerData.ShoppingPlan.Count > 0)
            {
                this.CustomerData.ShoppingPlan.Dequeue()();
            }
        }
    }

    private IEnumerator EnterShop()
    {
        // The agent is disabled so the customer can be moved off the navigation path while inside.
        this.agent.enabled = false;
        // Subtracting a negative offset raises the position by 0.64 units above the entrance.
        transform.position = this.currentTarget - new Vector3(0, -0.64f, 0);
        yield return new WaitForSeconds(4);
        // The mall earns commission times price; with commission 0.1 and price 50 that is 5 added
        // to both the log and the money.
        float commission = this.CustomerData.CurrentShop.Commission;
        int productPrice = this.CustomerData.CurrentShop.ShopData.GetProductPrice(this.CustomerData.CurrentEntry.ProductData);
        transactionData.AddTransaction(TransactionType.Commission, commission * productPrice);
        mallMoney.Value += commission * productPrice;
        transform.position = this.currentTarget;
        this.agent.enabled = true;
        CustomerData.CurrentEntry.Visited = true;
        this.enterShopCoroutine = null;
        this.CustomerData.ShoppingListChangedEvent.Invoke();
        // Runs the next action, which is another shop or leaving the mall.
        this.CustomerData.ShoppingPlan.Dequeue()();
    }

    private void ArriveAtMall()
    {
        currentTarget = this.mallEntryPosition;
        this.agent.destination = this.mallEntryPosition;
    }

    private void VisitShop(ShoppingListEntry entry, ContractData contract, Vector3 entrance)
    {
        // The Shopping state makes LateUpdate start EnterShop on arrival at this entrance.
        this.customerState = CustomerState.Shopping;
        this.currentTarget = entrance;
        this.agent.destination = entrance;
        this.CustomerData.CurrentEntry = entry;
        this.CustomerData.CurrentShop = contract;
        this.CustomerData.ShoppingListChangedEvent.Invoke();
    }

    private void LeaveMall()
    {
        this.CustomerData.CurrentShop = null;
        this.CustomerData.CurrentEntry = null;
        this.CustomerData.ShoppingListChangedEvent.Invoke();
        this.customerState = CustomerState.Leaving;
        // The car's position is read once here, so the target does not follow the car if it moves.
        this.currentTarget = this.Car.transform.position;
        this.agent.destination = this.Car.transform.position;
    }

    /// <summary>
    /// Only entries with the enum's default value count; with 3 such entries and 2 visited the
    /// ratio is about 0.67, and with none it is 1.
    /// </summary>
    private float VisitedShoppingListRatio()
    {
        int products = 0;
        int visitedProducts = 0;

        foreach (ShoppingListEntry entry in this.CustomerData.ShoppingList)
        {
            if (entry.ShoppingPriority == default(ShoppingPriority))
            {
                if (entry.Visited)
                {
                    visitedProducts++;
                }
                products++;
            }
        }

        if (products == 0)
        {
            return 1;
        }
        return (float)visitedProducts / products;
    }    
}
