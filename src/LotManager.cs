/*
 * Drives one rentable lot in the mall through its life cycle: empty or unavailable, realtor
 * search, offers, moving in, contract, renovation, disaster and destruction. Awake registers a
 * LotInformation with the shared list and builds four tilemaps under the scene Grid.
 * SetInitialData or AddTilePosition then fill in the tiles held by HandleLotDetails. The public
 * DayPassed, ReduceContractLength and IncreaseMaintenanceLevel methods advance the lot, changing
 * LotState and raising notification events. Most state changes are followed by SetShopTexture,
 * which repaints the floor and item tiles and refreshes the overlay, and by
 * lotDetails.UpdateScreen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

public class LotManager : MonoBehaviour
{
    [SerializeField] private ShopDataList availableShops;
    [SerializeField] private LotInformationList lotInformationList;
    /// <summary>
    /// Number of realtor search days between offer batches, compared against realtorSearchDays in
    /// DayPassed.
    /// </summary>
    [SerializeField] private IntVariable daysForNewOffer;
    /// <summary>
    /// Mall rating used in GenerateOffer as the target shop rating, floored at 1.
    /// </summary>
    [SerializeField] private IntVariable mallRating;
    [SerializeField] private ContractDataEvent contractExpiredEvent;
    [SerializeField] private GameEvent shopMovedInEvent;
    [SerializeField] private GameObject notificationBubble;
    [SerializeField] private OverlayManager overlay;
    /// <summary>
    /// Maintenance level above which a lot without a contract becomes Unavailable instead of Empty.
    /// </summary>
    [SerializeField] private IntVariable contractMaintenanceThreshold;

    [Header("Tilemap")]
    [SerializeField] private TileBase wallTile;
    [SerializeField] private TileBase emptyTile;
    /// <summary>
    /// PlaceDoor indexes this list by entrance direction, so it needs at least four entries:
    /// default, negative x, positive x and positive y.
    /// </summary>
    [SerializeField] private List<TileBase> doorTiles;

    [Header("Notifications")]
    [SerializeField] private NotificationEvent notificationEvent;
    [SerializeField] private NotificationEvent disposeNotificationEvent;

    [Header("Sprites")]
    [SerializeField] private Sprite emptyLotTexture;

    [Header("Lot Information")]
    [SerializeField] private int upkeep;

    [Header("Disasters")]
    [SerializeField] private List<DisasterData> possibleDisasters;

    /// <summary>
    /// Days the realtor has searched since the last offer batch; reset when a search starts and
    /// after each batch.
    /// </summary>
    private int realtorSearchDays;

    private Tilemap wallTilemap;
    private Tilemap floorTilemap;
    private Tilemap shopTilemap;
    private Tilemap doorTilemap;
    private HandleLotDetails lotDetails;
    private RealtorContract order;
    private ContractData contractData;
    private LotInformation lotInformation;
    /// <summary>
    /// State restored when renovation completes; Destroyed and Unavailable come back as Empty.
    /// </summary>
    private LotState lotBeforeRenovation;
    /// <summary>
    /// Countdown of DayPassed calls while MovingIn, set to 28 by AcceptedContract.
    /// </summary>
    private int daysForConstruction;
    /// <summary>
    /// Set when a disaster strikes and cleared again by FixDisaster.
    /// </summary>
    private DisasterInformation currentDisaster;

    /// <summary>
    /// Notification data objects are built once (the disaster one once per disaster) and reused, so
    /// the same instance can later be passed to disposeNotificationEvent.
    /// </summary>
    private NotificationData disasterNotificationData;
    private NotificationData emptyNotificationData;
    private NotificationData contractWillEndNotificationData;
    private NotificationData contractWillAutoRenewData;
    private NotificationData contractCantBeRenewedData;
    private NotificationData foundOffersNotificationData;
    private NotificationData renovationFinishedNotificationData;
    private NotificationData renovationNotificationData;
    private NotificationData urgentRenovationNotificationData;

    /// <summary>
    /// Offers accumulate across batches; only SetRealtorWorking with a new order and DismissRealtor
    /// clear them.
    /// </summary>
    private readonly List<OfferData> offers = new();
    /// <summary>
    /// Step added by each IncreaseMaintenanceLevel call; it also sets the width of the threshold
    /// windows there, so each notice fires only on the crossing step.
    /// </summary>
    private int maintenanceLevelIncrease = 3;

    private void Awake()
    {
        // The same ContractData instance is shared with LotInformation, so changes made through
        // either are seen by both.
        contractData = new ContractData();
        lotInformation = new LotInformation { Upkeep = upkeep, MaintenanceLevel = 0, ContractData = contractData };

        lotInformationList.Add(lotInformation);
        GWorld.Instance.AddShop(gameObject);

        lotDetails = GetComponent<HandleLotDetails>();

        // Needs a scene object named Grid; the four tilemaps are created as its children so they
        // share its cell layout.
        Grid grid = GameObject.Find("Grid").GetComponent<Grid>();

        var shopCategoryTilemapObject = new GameObject();
        shopCategoryTilemapObject.name = "Shop items Tilemap";
        shopCategoryTilemapObject.transform.SetParent(grid.transform);
        shopTilemap = shopCategoryTilemapObject.AddComponent<Tilemap>();
        TilemapRenderer categoryTilemapRenderer = shopCategoryTilemapObject.AddComponent<TilemapRenderer>();
        // Each tilemap gets its own sorting layer (items, walls, floor, doors), so their draw
        // order comes from the project's sorting layers.
        categoryTilemapRenderer.sortingLayerName = "ShopItems";

        var wallTilemapObject = new GameObject();
        wallTilemapObject.name = "Shop wall Tilemap";
        wallTilemapObject.transform.SetParent(grid.transform);
        wallTilemap = wallTilemapObject.AddComponent<Tilemap>();
        TilemapRenderer wallTilemapRenderer = wallTilemapObject.AddComponent<TilemapRenderer>();
        wallTilemapRenderer.sortingLayerName = "ShopWall";

        var floorTilemapObject = new GameObject();
        floorTilemapObject.name = "Shop floor Tilemap";
        floorTilemapObject.transform.SetParent(grid.transform);
        floorTilemap = floorTilemapObject.AddComponent<Tilemap>();
        TilemapRenderer floorTilemapRenderer = floorTilemapObject.AddComponent<TilemapRenderer>();
        floorTilemapRenderer.sortingLayerName = "ShopFloor";

        var doorTilemapObject = new GameObject();
        doorTilemapObject.name = "Shop door Tilemap";
        doorTilemapObject.transform.SetParent(grid.transform);
        doorTilemap = doorTilemapObject.AddComponent<Tilemap>();
        TilemapRenderer doorTilemapRenderer = doorTilemapObject.AddComponent<TilemapRenderer>();
        doorTilemapRenderer.sortingLayerName = "Doors";

        // Built after lotDetails is fetched because each notification needs its NotificationClick
        // handler.
        emptyNotificationData = new NotificationData("This lot is empty!",
                                                     emptyLotTexture,
                                                     lotDetails.NotificationClick);
        contractWillAutoRenewData = new NotificationData("This contract will renew itself next month",
                                                         null,
                                                         lotDetails.NotificationClick);
        foundOffersNotificationData = new NotificationData("The realtor found new offers!",
                                                           emptyLotTexture,
                                                           lotDetails.NotificationClick);
        renovationFinishedNotificationData = new NotificationData("Renovation completed",
                                                                  emptyLotTexture,
                                                                  lotDetails.NotificationClick,
                                                                  duration: 5);
        renovationNotificationData = new NotificationData("This lot needs to be renovated!",
                                                          null,
                                                          lotDetails.NotificationClick);
        urgentRenovationNotificationData = new NotificationData("This lot will burn any minute!",
                                                                null,
                                                                lotDetails.NotificationClick,
                                                                duration: int.MaxValue);
        contractCantBeRenewedData = new NotificationData("This contract can't\nbe renewed, the lot\nis not renovated!",
                                                         emptyLotTexture,
                                                         lotDetails.NotificationClick);
        contractWillEndNotificationData = new NotificationData("The contract will end soon!",
                                                               null,
                                                               lotDetails.NotificationClick);
    }

    private void OnDestroy()
    {
        // Keeps GWorld's shop registry in step with living lots; pairs with AddShop in Awake.
        GWorld.Instance.RemoveShop(gameObject);
    }

    private void Start()
    {
        SetShopTexture();

        // Applies one maintenance step, which also computes renovation costs and shows the
        // overlay.
        IncreaseMaintenanceLevel();

        contractData.ContractChanged.AddListener(() =>
        {
            // Reacts only when the contract has lost its shop. A lot in Disaster keeps that state,
            // since IncreaseMaintenanceLevel clears the shop while entering it.
            if (contractData.ShopData == null && lotInformation.LotState != LotState.Disaster)
            {
                if (lotInformation.MaintenanceLevel > contractMaintenanceThreshold.Value)
                {
                    lotInformation.LotState = LotState.Unavailable;
                }
                else
                {
                    lotInformation.LotState = LotState.Empty;
                }

                SetShopTexture();
                lotDetails.UpdateScreen();
            }
        });

        contractData.ContractLengthChanged.AddListener(() =>
        {
            // With more than two months left the end warning no longer applies, so it is withdrawn
            // and the normal overlay replaces the expiring one.
            if (contractData.ContractLength > 2)
            {
                disposeNotificationEvent.Raise(contractWillEndNotificationData);
                overlay.ShowOverlay(lotInformation.LotState,
                                    lotDetails.GetTilePositions(),
                                    lotInformation.MaintenanceLevel);
            }

            // Any length change re-evaluates renewability, which requires three months or fewer.
            CheckContractRenewable();
        });

        contractData.AutoRenewChanged.AddListener(() =>
        {
            // Turning auto-renew off withdraws the renewal notice and removes the overlay.
            if (!contractData.AutoRenew)
            {
                disposeNotificationEvent.Raise(contractWillAutoRenewData);
                overlay.RemoveOverlay();
            }
        });

        CenterOverlay();
    }

    /// <summary>
    /// Appends OffersPerWeek offers for the current order, so order must have been set by
    /// SetRealtorWorking first. Each offer draws a category from the order's filters and shifts the
    /// mall rating at random. It then takes a random shop from availableShops for that category,
    /// rating and lot size, and prices the rent.
    /// </summary>
    private void GenerateOffer()
    {
        List<string> chosenCategories = new();

        for (var i = 0; i < order.Realtor.OffersPerWeek; i++)
        {
            string category = order.SelectedFilters[Random.Range(0, order.SelectedFilters.Count)];

            // With the CategoryFilters benefit, a category is redrawn until it is unused, as long
            // as unused ones remain. With 3 filters and 5 offers, the first 3 differ and the last
            // 2 may repeat.
            if (order.Realtor.BenefitType == RealtorBenefit.CategoryFilters && chosenCategories.Count < order.SelectedFilters.Count)
            {
                while (chosenCategories.Contains(category))
                {
                    category = order.SelectedFilters[Random.Range(0, order.SelectedFilters.Count)];
                }
            }

            chosenCategories.Add(category);

            float rating = Mathf.Max(mallRating.Value, 1);
            float newRating = rating;

            // Random.Range(0, 10) yields 0 to 9. Values 0 and 1 (20%) lower the rating by one,
            // down to 1. Value 9 (10%) raises it by one, up to 5. The rest keep it.
            int randomNumber = Random.Range(0, 10);

            if (randomNumber < 2)
            {
                newRating = Mathf.Max(newRating - 1, 1);
            }
            else if (randomNumber > 8)
            {
                newRating = Mathf.Min(newRating + 1, 5);
            }

            var shops = availableShops.GetShopsWithCategoryAndRating(category, (int)newRating, lotDetails.GetTilePositionsCount());

            // With ProductFilters the rating-based result is replaced by a product lookup, so the
            // drawn rating then affects only the rent.
            if (order.Realtor.BenefitType == RealtorBenefit.ProductFilters)
            {
                shops = availableShops.GetShopsWithProduct(category, lotDetails.GetTilePositionsCount());
            }

            // A missing match skips that offer, so a batch can hold fewer than OffersPerWeek
            // offers.
            if (shops.Count == 0)
            {
                Debug.LogError("No shops found!");
                continue;
            }

            ShopData newShopData = shops[Random.Range(0, shops.Count)];
            var differenceModifier = 0;

            // A drawn rating above the target lowers both ends of the rent range by 1000; a lower
            // one raises them by 700.
            if (newRating > rating)
            {
                // A lot is better than what realtor searched for
                differenceModifier -= 1000;
            }
            else if (newRating < rating)
            {
                // A lot is worse than what realtor searched for
                differenceModifier += 700;
            }

            // Increase rent based on actual rating
            rating = 1 + rating * 0.2f;

            // Uses the target rating, not the drawn one. Worked example: target 3, unchanged draw,
            // 4 tiles gives a factor of 1 + 3 * 0.2 = 1.6. Rent is drawn from 1920 to 4480,
            // truncated to an integer, and multiplied by (4 / 4)^0.75 = 1. A 16-tile lot
            // multiplies by 4^0.75, about 2.83.
            float rent = (int)Random.Range((1200 + differenceModifier) * rating, (2800 + differenceModifier) * rating) *
                         Mathf.Pow(lotDetails.GetTilePositionsCount() / 4f, 0.75f);

            var offer = new OfferData
            {
                ContractLength = Random.Range(12, 36),
                Rent = rent,
                Commission = 0.03f,
                ShopData = newShopData
            };

            offers.Add(offer);
        }

        // The bubble is shown even if every offer in the batch was skipped.
        notificationBubble.SetActive(true);
    }

    /// <summary>
    /// Runs the daily steps in order: renovation progress, move-in countdown, then realtor search.
    /// All three run in the same call, so a state set by an earlier step is handled by a later one
    /// on the same day. For example, a renovation that restores MovingIn also counts a move-in day.
    /// </summary>
    public void DayPassed()
    {
        if (lotInformation.LotState == LotState.Renovating)
        {
            // Renovation lowers maintenance by 1 to 4 per day, so level 20 takes between 5 and 20
            // days to drop below 1.
            lotInformation.MaintenanceLevel -= Random.Range(1, 5);

            if (lotInformation.MaintenanceLevel < 1)
            {
                // Destroyed and Unavailable lots come back as Empty; any other previous state,
                // such as Contract, is resumed.
                lotInformation.LotState = lotBeforeRenovation == LotState.Destroyed ||
                                          lotBeforeRenovation == LotState.Unavailable ?
                                              LotState.Empty :
                                              lotBeforeRenovation;
                SetShopTexture();
                CalculateRenovationCosts();
                lotDetails.UpdateScreen();

                // Lots that were vacant get a completion notice. A resumed contract with under two
                // months left gets its end or auto-renew warning again, and the "can't be renewed"
                // notice is withdrawn.
                if (lotBeforeRenovation == LotState.Empty ||
                    lotBeforeRenovation == LotState.Destroyed ||
                    lotBeforeRenovation == LotState.Unavailable)
                {
                    notificationEvent.Raise(renovationFinishedNotificationData);
                }
                else if (lotInformation.LotState == LotState.Contract && contractData.ContractLength < 2)
                {
                    if (contractData.AutoRenew)
                    {
                        // The resumed contract must still hold a shop here, since its icon is
                        // read.
                        contractWillAutoRenewData.Icon = contractData.ShopData.shopIcon;
                        notificationEvent.Raise(contractWillAutoRenewData);
                    }
                    else
                    {
                        contractWillEndNotificationData.Icon = contractData.ShopData.shopIcon;
                        notificationEvent.Raise(contractWillEndNotificationData);
                        overlay.ShowExpiringOverlay();
                    }

                    disposeNotificationEvent.Raise(contractCantBeRenewedData);
                    CheckContractRenewable();
                }
            }
        }

        if (lotInformation.LotState == LotState.MovingIn)
        {
            // Counting down from 28, the lot becomes Contract on the 28th call.
            daysForConstruction--;

            if (daysForConstruction < 1)
            {
                lotInformation.LotState = LotState.Contract;
                SetShopTexture();
                lotDetails.UpdateScreen();
                shopMovedInEvent.Raise();
            }
        }

        // Only a lot with a working realtor continues past this point.
        if (lotInformation.LotState != LotState.Realtor)
        {
            return;
        }

        realtorSearchDays++;

        // With daysForNewOffer at 7 the batch arrives on the seventh search day, then the counter
        // restarts.
        if (realtorSearchDays >= daysForNewOffer.Value)
        {
            GenerateOffer();
            realtorSearchDays = 0;
            lotInformation.LotState = LotState.Offers;
            foundOffersNotificationData.Icon = order.Realtor.Image;
            notificationEvent.Raise(foundOffersNotificationData);
            // The state is Offers afterwards, so search days stop counting until SetRealtorWorking
            // is called again.
            lotDetails.ShowNewOffers(offers);
            overlay.ShowOverlay(lotInformation.LotState, lotDetails.GetTilePositions(), lotInformation.MaintenanceLevel);
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later additions and clears.
    /// </summary>
    public List<OfferData> GetOffers()
    {
        return offers;
    }

    public int GetDaysForNextOfferGeneration()
    {
        // For example, 7 days per batch with 3 days already searched gives 4.
        return daysForNewOffer.Value - realtorSearchDays;
    }

    /// <summary>
    /// Advances the contract by one period. Only lots in Contract state are affected, so contract
    /// time pauses while moving in or renovating.
    /// </summary>
    public void ReduceContractLength()
    {
        if (lotInformation.LotState != LotState.Contract)
        {
            return;
        }

        contractData.ContractLength -= 1;

        // A length going from 1 to 0 ends the contract. With auto-renew, 12 is added and nothing
        // else changes. Otherwise the shop, commission and rent are cleared, and the lot becomes
        // Empty or Unavailable depending on maintenance.
        if (contractData.ContractLength < 1)
        {
            if (contractData.AutoRenew)
            {
                contractData.ContractLength += 12;
                return;
            }

            contractData.ShopData = null;
            contractData.Commission = 0f;
            contractData.Rent = 0f;

            if (lotInformation.MaintenanceLevel > contractMaintenanceThreshold.Value)
            {
                lotInformation.LotState = LotState.Unavailable;
            }
            else
            {
                lotInformation.LotState = LotState.Empty;
            }

            notificationBubble.SetActive(true);
            contractExpiredEvent.Raise(contractData);

            lotDetails.UpdateScreen();

            notificationEvent.Raise(emptyNotificationData);
            SetShopTexture();
        }
        else if (contractData.ContractLength < 2)
        {
            if (contractData.AutoRenew)
            {
                notificationEvent.Raise(contractWillAutoRenewData);
            }
            else
            {
                contractWillEndNotificationData.Icon = contractData.ShopData.shopIcon;
                notificationEvent.Raise(contractWillEndNotificationData);
                overlay.ShowExpiringOverlay();
            }
        }
    }

    /// <summary>
    /// Adds one wear step and runs every maintenance-driven effect. It is skipped while Renovating,
    /// Destroyed or in Disaster, so wear stops and a disaster cannot strike twice. The checks after
    /// the increment use windows as wide as one step, so each fires only on the step that crosses
    /// its mark. With a step of 3 and a threshold of 50, that is levels 51 to 53.
    /// </summary>
    public void IncreaseMaintenanceLevel()
    {
        if (lotInformation.LotState == LotState.Renovating ||
            lotInformation.LotState == LotState.Destroyed ||
            lotInformation.LotState == LotState.Disaster)
        {
            return;
        }

        // Clamped at 100, so reaching 100 is exactly what the > 99 test detects.
        lotInformation.MaintenanceLevel = Mathf.Min(lotInformation.MaintenanceLevel + maintenanceLevelIncrease, 100);

        // At 100 a random disaster strikes: the contract is wiped and reported as expired, and the
        // lot becomes Disaster. Its notice is later disposed by FixDisaster.
        if (lotInformation.MaintenanceLevel > 99)
        {
            DisasterData disasterData = possibleDisasters[Random.Range(0, possibleDisasters.Count)];
            // FixDisaster is passed as the callback and later removes itself from FixEvent.
            currentDisaster = new DisasterInformation(disasterData, FixDisaster);
            Debug.Log("Warning, a lot is on fire! Lot state: " + lotInformation.LotState, this);
            lotInformation.LotState = LotState.Disaster;
            contractData.ShopData = null;
            contractData.ContractLength = 0;
            contractData.Rent = 0f;
            contractData.Commission = 0f;
            contractExpiredEvent.Raise(contractData);

            disasterNotificationData = new NotificationData(disasterData.Description,
                                                            disasterData.Icon,
                                                            lotDetails.NotificationClick,
                                                            duration: int.MaxValue);

            notificationEvent.Raise(disasterNotificationData);
            disposeNotificationEvent.Raise(urgentRenovationNotificationData);

            SetShopTexture();
            lotDetails.UpdateScreen();
        }

        if (lotInformation.MaintenanceLevel > contractMaintenanceThreshold.Value &&
            lotInformation.MaintenanceLevel <= contractMaintenanceThreshold.Value + maintenanceLevelIncrease)
        {
            // Only an Empty lot is blocked here; a lot under contract keeps its state and is only
            // refreshed.
            if (lotInformation.LotState == LotState.Empty)
            {
                lotInformation.LotState = LotState.Unavailable;
                overlay.ShowOverlay(lotInformation.LotState, lotDetails.GetTilePositions(), lotInformation.MaintenanceLevel);
            }

            lotDetails.UpdateScreen();
        }

        // Levels 76 to 78 raise the renovation notice; levels 96 to 98 swap it for the urgent one.
        if (lotInformation.MaintenanceLevel > 75 &&
            lotInformation.MaintenanceLevel <= 75 + maintenanceLevelIncrease)
        {
            notificationEvent.Raise(renovationNotificationData);
        }

        if (lotInformation.MaintenanceLevel > 95 &&
            lotInformation.MaintenanceLevel <= 95 + maintenanceLevelIncrease)
        {
            disposeNotificationEvent.Raise(renovationNotificationData);
            notificationEvent.Raise(urgentRenovationNotificationData);
        }

        // Costs, renewability and the overlay are refreshed on every call that passes the guard,
        // even when no window was hit.
        CalculateRenovationCosts();
        CheckContractRenewable();
        overlay.ShowOverlay(lotInformation.LotState, lotDetails.GetTilePositions(), lotInformation.MaintenanceLevel);
    }

    /// <summary>
    /// Returns the per-tile part of the renovation cost above a 6000 base, with small amounts
    /// ignored. At level 50 on 4 tiles the cost is about 12107; minus 6000 gives 6107, about 1527
    /// per tile. At level 10 the cost is about 6480, and the remaining 480 is under 600, so it
    /// returns 0.
    /// </summary>
    public float GetBaseRenovationCosts()
    {
        float renovationCosts = lotInformation.RenovationCosts - 6000;

        if (renovationCosts < 600)
        {
            renovationCosts = 0;
        }

        return renovationCosts / lotDetails.GetTilePositionsCount();
    }

    private void CalculateRenovationCosts()
    {
        // Grows exponentially with maintenance and is scaled by lot size. Level 0 on 4 tiles costs
        // (1000 + 5000) * 1 = 6000, and each level multiplies the variable part by 1.04.
        lotInformation.RenovationCosts =
            (Mathf.Pow(1.04f, lotInformation.MaintenanceLevel) * 1000 + 5000) *
            Mathf.Pow(lotDetails.GetTilePositionsCount() / 4f, 0.75f);
    }

    /// <summary>
    /// Clears all lot notices, then remembers the current state so DayPassed can restore it once
    /// maintenance drops below 1.
    /// </summary>
    public void RenovateLot()
    {
        DisposeNotifications();

        lotBeforeRenovation = lotInformation.LotState;
        lotInformation.LotState = LotState.Renovating;

        SetShopTexture();
    }

    /// <summary>
    /// Starts a 28-day move-in. contractData must already hold the shop, because SetShopTexture
    /// paints its floor for MovingIn.
    /// </summary>
    public void AcceptedContract()
    {
        lotInformation.LotState = LotState.MovingIn;
        daysForConstruction = 28;
        notificationBubble.SetActive(false);
        SetShopTexture();

        disposeNotificationEvent.Raise(emptyNotificationData);
        disposeNotificationEvent.Raise(foundOffersNotificationData);
    }

    /// <summary>
    /// Passing null restarts the search with the previous order and keeps earlier offers; a new
    /// order replaces it and clears them. Search days restart either way.
    /// </summary>
    public void SetRealtorWorking(RealtorContract realtorOrder)
    {
        disposeNotificationEvent.Raise(renovationFinishedNotificationData);
        disposeNotificationEvent.Raise(emptyNotificationData);
        disposeNotificationEvent.Raise(foundOffersNotificationData);

        lotInformation.LotState = LotState.Realtor;
        overlay.ShowOverlay(lotInformation.LotState, lotDetails.GetTilePositions(), lotInformation.MaintenanceLevel);
        notificationBubble.SetActive(false);
        realtorSearchDays = 0;

        if (realtorOrder != null)
        {
            order = realtorOrder;
            offers.Clear();
        }
    }

    /// <summary>
    /// Drops the order and all offers and returns the lot to Empty.
    /// </summary>
    public void DismissRealtor()
    {
        offers.Clear();
        order = null;
        disposeNotificationEvent.Raise(emptyNotificationData);
        disposeNotificationEvent.Raise(foundOffersNotificationData);
        lotInformation.LotState = LotState.Empty;
        SetShopTexture();
        lotDetails.UpdateScreen();
    }

    /// <summary>
    /// Withdraws every reusable lot notice; the disaster notice is handled by FixDisaster instead.
    /// </summary>
    public void DisposeNotifications()
    {
        disposeNotificationEvent.Raise(emptyNotificationData);
        disposeNotificationEvent.Raise(renovationFinishedNotificationData);
        disposeNotificationEvent.Raise(foundOffersNotificationData);
        disposeNotificationEvent.Raise(renovationNotificationData);
        disposeNotificationEvent.Raise(urgentRenovationNotificationData);
        disposeNotificationEvent.Raise(contractCantBeRenewedData);
        disposeNotificationEvent.Raise(contractWillAutoRenewData);
        disposeNotificationEvent.Raise(contractWillEndNotificationData);
        notificationBubble.SetActive(false);
    }

    public ContractData GetContractData()
    {
        return contractData;
    }

    public RealtorContract GetRealtorOrder()
    {
        return order;
    }

    public LotInformation GetLotInformation()
    {
        return lotInformation;
    }

    /// <summary>
    /// Matches the category and rating of the shop under contract; a lot without a shop never
    /// matches.
    /// </summary>
    public bool IsOfType(ShopCategoryData shopCategoryData, int rating)
    {
        if (!contractData.ShopData)
        {
            return false;
        }

        return contractData.ShopData.shopCategoryData == shopCategoryData &&
               contractData.ShopData.rating == rating;
    }

    public DisasterInformation GetDisaster()
    {
        return currentDisaster;
    }

    public LotState GetLotState()
    {
        return lotInformation.LotState;
    }

    /// <summary>
    /// Only vacant lots in these three states can be released. Lots with a contract, realtor,
    /// offers, renovation or disaster cannot.
    /// </summary>
    public bool CanBeReleased()
    {
        return lotInformation.LotState == LotState.Empty ||
               lotInformation.LotState == LotState.Destroyed ||
               lotInformation.LotState == LotState.Unavailable;
    }

    /// <summary>
    /// Restores a lot from saved values. The state is chosen in priority order: a shop or a
    /// contract length over 1 means Contract; otherwise maintenance above the threshold means
    /// Unavailable; otherwise Empty. A destroyed flag overrides all of these. positions must hold
    /// at least one tile, because the first one sets the initial transform.
    /// </summary>
    public void SetInitialData(
            ShopData shopData,
            float rent,
            float commission,
            int contractLength,
            int maintenanceLevel,
            bool destroyed,
            List<Vector3Int> positions,
            Vector3Int entranceTilePosition,
            Vector3 entranceDirection)
    {
        lotInformation.MaintenanceLevel = maintenanceLevel;

        lotInformation.EntranceTilePosition = entranceTilePosition;
        lotInformation.EntranceDirection = entranceDirection;

        if (shopData != null || contractLength > 1)
        {
            lotInformation.LotState = LotState.Contract;
        }
        else if (lotInformation.MaintenanceLevel > contractMaintenanceThreshold.Value)
        {
            lotInformation.LotState = LotState.Unavailable;
        }
        else
        {
            lotInformation.LotState = LotState.Empty;
        }

        contractData.ShopData = shopData;
        contractData.Rent = rent;
        contractData.Commission = commission;
        contractData.ContractLength = contractLength;

        // Subtracting (-0.5, -0.5) places the object at the centre of the first tile.
        transform.position = positions[0] - new Vector3(-0.5f, -0.5f);
        PlaceDoor(entranceTilePosition, entranceDirection);

        if (destroyed)
        {
            lotInformation.LotState = LotState.Destroyed;
        }

        foreach (Vector3Int position in positions)
        {
            lotDetails.AddTilePosition(position);
        }

        // Runs after the positions are added so that costs and the overlay cover the whole lot; it
        // also adds one maintenance step.
        IncreaseMaintenanceLevel();
        SetShopTexture();
    }

    /// <summary>
    /// Draws the wall, plus the shop floor if there is a shop, for the new tile. Then it moves the
    /// object, overlay and costs to match the changed tile set.
    /// </summary>
    public void AddTilePosition(Vector3Int position)
    {
        AddFloorWallTile(position);
        PlaceGameObject();
        CenterOverlay();
        CalculateRenovationCosts();
        SetShopTexture();
        lotDetails.UpdateScreen();
    }

    public void RemoveTilePosition(Vector3Int position)
    {
        // With no tiles left the lot tears itself down. It unregisters its LotInformation, drops
        // its listeners, and destroys its overlay tilemap, its four tilemaps and finally itself.
        if (lotDetails.GetTilePositions().Count < 1)
        {
            lotInformationList.Remove(lotInformation);
            lotInformation.DisasterChanged.RemoveAllListeners();
            lotInformation.ValueChanged.RemoveAllListeners();
            overlay.DestroyTilemap();
            Destroy(wallTilemap.gameObject);
            Destroy(floorTilemap.gameObject);
            Destroy(shopTilemap.gameObject);
            Destroy(doorTilemap.gameObject);
            Destroy(gameObject);
        }
        else
        {
            overlay.RemoveOverlay(position);
            RemoveFloorWallTile(position);
            PlaceGameObject();
            CenterOverlay();
            CalculateRenovationCosts();
            SetShopTexture();
            lotDetails.UpdateScreen();
        }
    }

    /// <summary>
    /// Keeps a single door by clearing earlier door tiles first. Tile index 0 is the default, 1 is
    /// for negative x, 2 for positive x, and 3 for positive y, which wins over x. Full opacity is
    /// restored, undoing HalfTransparentDoor.
    /// </summary>
    public void PlaceDoor(Vector3Int position, Vector3 direction)
    {
        doorTilemap.ClearAllTiles();

        TileBase tileBase = doorTiles[0];

        if (direction.x < 0)
        {
            tileBase = doorTiles[1];
        }

        if (direction.x > 0)
        {
            tileBase = doorTiles[2];
        }

        if (direction.y > 0)
        {
            tileBase = doorTiles[3];
        }

        doorTilemap.SetTile(position, tileBase);

        lotInformation.EntranceTilePosition = position;
        lotInformation.EntranceDirection = direction;
        doorTilemap.color = new Color(doorTilemap.color.r, doorTilemap.color.g, doorTilemap.color.b, 1);
    }

    public void HalfTransparentDoor()
    {
        doorTilemap.color = new Color(doorTilemap.color.r, doorTilemap.color.g, doorTilemap.color.b, 0.5f);
    }

    /// <summary>
    /// Callback from the disaster's FixEvent. The lot becomes Destroyed, and the listener is
    /// removed so the old disaster cannot trigger it again.
    /// </summary>
    private void FixDisaster()
    {
        lotInformation.LotState = LotState.Destroyed;
        lotDetails.UpdateScreen();
        currentDisaster.FixEvent.RemoveListener(FixDisaster);
        currentDisaster = null;
        SetShopTexture();

        disposeNotificationEvent.Raise(disasterNotificationData);
    }

    /// <summary>
    /// Repaints item and floor tiles for the current state. MovingIn shows only the incoming shop's
    /// floor. Vacant, disaster and destroyed lots show the bare floor. Other states show the shop's
    /// items and floor if a shop is set, and leave the tiles unchanged otherwise. The overlay is
    /// refreshed last.
    /// </summary>
    private void SetShopTexture()
    {
        switch (lotInformation.LotState)
        {
            case LotState.MovingIn:
                SetItemTiles(null);
                // The contract must hold a shop while the lot is MovingIn.
                SetFloorTiles(lotInformation.ContractData.ShopData.shopCategoryData.floorTile);
                break;
            case LotState.Empty:
                SetItemTiles(null);
                SetFloorTiles(emptyTile);
                break;
            case LotState.Unavailable:
                SetItemTiles(null);
                SetFloorTiles(emptyTile);
                break;
            case LotState.Disaster:
                SetItemTiles(null);
                SetFloorTiles(emptyTile);
                break;
            case LotState.Destroyed:
                SetItemTiles(null);
                SetFloorTiles(emptyTile);
                break;
            default:
            {
                if (contractData.ShopData != null)
                {
                    SetItemTiles(contractData.ShopData.shopTile);
                    SetFloorTiles(lotInformation.ContractData.ShopData.shopCategoryData.floorTile);
                }

                break;
            }
        }

        overlay.ShowOverlay(lotInformation.LotState, lotDetails.GetTilePositions(), lotInformation.MaintenanceLevel);
    }

    /// <summary>
    /// Passing null clears the tiles at every lot position.
    /// </summary>
    private void SetItemTiles(TileBase tile)
    {
        foreach (Vector3Int position in lotDetails.GetTilePositions())
        {
            shopTilemap.SetTile(position, tile);
        }
    }

    private void SetFloorTiles(TileBase tile)
    {
        foreach (Vector3Int position in lotDetails.GetTilePositions())
        {
            floorTilemap.SetTile(position, tile);
        }
    }

    /// <summary>
    /// The floor is drawn only when a shop is under contract; otherwise SetShopTexture fills it
    /// later.
    /// </summary>
    private void AddFloorWallTile(Vector3Int tilePosition)
    {
        if (lotInformation.ContractData.ShopData != null)
        {
            floorTilemap.SetTile(tilePosition, lotInformation.ContractData.ShopData.shopCategoryData.floorTile);
        }

        wallTilemap.SetTile(tilePosition, wallTile);
    }

    private void RemoveFloorWallTile(Vector3Int tilePosition)
    {
        floorTilemap.SetTile(tilePosition, null);
        wallTilemap.SetTile(tilePosition, null);
    }

    /// <summary>
    /// Renewal is allowed at three or fewer months left: a length of 4 sets the hint, while 3
    /// allows renewal with an empty hint.
    /// </summary>
    private void CheckContractRenewable()
    {
        contractData.CanBeRenewed = false;

        if (contractData.ContractLength > 3)
        {
            contractData.NoRenewHint = "The contract is still valid for more than 3 months";
        }
        else
        {
            contractData.CanBeRenewed = true;
            contractData.NoRenewHint = "";
        }
    }

    /// <summary>
    /// Anchors the object on the tile with the largest x, taking the largest y among those. Tiles
    /// (1,1), (2,0) and (2,3) give (2,3), which places the object at (2.5, 3.5).
    /// </summary>
    private void PlaceGameObject()
    {
        var x = -100;
        var y = -100;

        foreach (Vector3Int tilePosition in lotDetails.GetTilePositions())
        {
            if (tilePosition.x > x)
            {
                x = tilePosition.x;
                y = tilePosition.y;
            }

            if (tilePosition.x == x && tilePosition.y > y)
            {
                y = tilePosition.y;
            }
        }

        transform.position = new Vector3(x + 0.5f, y + 0.5f);
    }

    /// <summary>
    /// Centres the overlay on the average tile position: tiles (0,0) and (2,0) average to (1,0),
    /// placed at (1.5, 0.5).
    /// </summary>
    private void CenterOverlay()
    {
        var newPosition = new Vector3();

        foreach (Vector3Int tilePosition in lotDetails.GetTilePositions())
        {
            newPosition += tilePosition;
        }

        newPosition /= lotDetails.GetTilePositionsCount();
        overlay.transform.position = new Vector3(newPosition.x + 0.5f, newPosition.y + 0.5f);
    }
}
