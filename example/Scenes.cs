// The scenes "MainMenu" (build index 0) and "TilemapTest" (1), built in code as Unity would load them from
// scene and asset files wired in its inspector (see ../shared/scene.md). Assets are made anew on each load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NavMeshPlus.Components;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;

/// <summary>
/// Builds the two playable scenes in code: game assets, prefabs, scene objects and the event wiring
/// between them. Each builder fills its own instance's registry and lists and ends with a
/// reflection pass.
/// </summary>
public class Scenes
{
    /// <summary>
    /// Each scene factory makes a new Scenes instance, so the registry, object list and asset list
    /// start empty on every load. Nothing registered for one load is visible to the next.
    /// </summary>
    public static void Register()
    {
        Player.AddScene("MainMenu", () => new Scenes().BuildMainMenu());
        Player.AddScene("TilemapTest", () => new Scenes().BuildGame());
    }

    /// <summary>Assets and shared objects by every field name that refers to them.</summary>
    private readonly Dictionary<string, object> shared = new Dictionary<string, object>();
    /// <summary>
    /// Holds only root objects, because Obj adds an object here only when it has no parent.
    /// Children are reached later through their transforms by AllComponents, so the final wiring
    /// pass still sees them.
    /// </summary>
    private readonly List<GameObject> built = new List<GameObject>();
    /// <summary>
    /// Every ScriptableObject made through A lands here, named or not, so the final loop can wire
    /// fields on assets as well as on components.
    /// </summary>
    private readonly List<ScriptableObject> assets = new List<ScriptableObject>();

    /// <summary>
    /// Makes one root object carrying the MainMenu document and component. No Wire pass runs in
    /// this builder, so MainMenu's serialized fields get nothing from the shared registry.
    /// </summary>
    private void BuildMainMenu()
    {
        var menu = Obj("MainMenu");
        Doc(menu, "MainMenu");
        menu.AddComponent<MainMenu>();
    }

    /// <summary>
    /// The order matters. Assets are created and registered first, because Get and On look names up
    /// at once and throw on a missing key. Objects and prefabs come next. Explicit Set calls fill
    /// fields whose names do not match a registry key. The Wire loops at the end run last so they
    /// see every registration, and they skip any field a Set already filled.
    /// </summary>
    private void BuildGame()
    {
        // ---- variables, data and events ----
        Var<FloatVariable, float>("mallMoney", 50000);
        // A space-separated name list gives one asset under several keys: the asset is named
        // "lastMonthsCashflow", and a field called either lastMonthsCashflow or cashflow receives
        // it when wired.
        Var<FloatVariable, float>("lastMonthsCashflow cashflow", 0);
        Var<FloatVariable, float>("secondsPerDay", 1);
        // One IntVariable per entry, each starting at 0. "currentYear year" becomes a single asset
        // reachable under both currentyear and year.
        foreach (var name in new[] { "currentYear year", "currentMonth month", "currentDay day", "mallRating", "mallRatingTrend" })
            Var<IntVariable, int>(name, 0);
        Var<IntVariable, int>("daysForNewOffer", 7);
        Var<IntVariable, int>("contractMaintenanceThreshold", 80);
        // Three separate BoolVariable assets, each starting false.
        foreach (var name in new[] { "windowOpen", "handledClick", "buildMode" }) Var<BoolVariable, bool>(name, false);
        // Assets made with A alone keep the defaults CreateInstance gives them; they exist so Wire
        // can hand the same instance to every field named after them.
        A<GameObjectVariable>("selectedObject");
        A<RealtorVariable>("currentRealtor");
        A<GameObjectList>("parkingLots");
        A<LotInformationList>("lotInformationList");
        // Both keys, customers and customerdatalist, point to the same list asset.
        A<CustomerDataList>("customers customerDataList");
        A<CustomersSatisfaction>("customersSatisfaction");
        A<RatingVariable>("ratingVariable");
        A<MarketingVariable>("marketingVariable");
        A<TransactionData>("transactionData transactionList");
        // The init callback runs before registration, so the colour is already set when any field
        // receives this asset.
        A<ColorData>("positiveColor", c => c.Color = Color.green);
        A<ColorData>("negativeColor", c => c.Color = Color.red);
        // Each entry becomes a parameterless GameEvent. Entries with two words, such as
        // "showMoneyScreen showFinances", register one event under both keys.
        foreach (var name in new[]
                 {
                     "dayPassed", "beforeMonthPassed", "monthPassed", "pauseGame", "resumeGame", "slowDown",
                     "showMallInformation selectedCompanyInformation", "showRealtorSearching", "showLotDestroyed",
                     "showLotUnavailable", "showRenovating", "expandSelectedLot", "releaseSelectedLot", "setDoor",
                     "confirmBuildSelectedLot", "enterLotBuildingMode", "leaveLotBuildMode", "updateNavmesh",
                     "hidePricePreview", "showMoneyScreen showFinances", "showInformation", "showBuildingMenu", "success",
                     "failedLevel", "shopMovedIn", "realtorSearchAgain", "dismissOffers", "closedOfferScreen"
                 })
            A<GameEvent>(name);
        var events = new (Type type, string names)[]
        {
            (typeof(IntEvent), "showEmpty"), (typeof(IntEvent), "showRealtorScreen"), (typeof(IntEvent), "realtorNextOffers"),
            (typeof(ContractDataEvent), "showContract"), (typeof(ContractDataEvent), "showMovingIn"),
            (typeof(ContractDataEvent), "contractExpired"), (typeof(OfferDataListEvent), "showOffers"),
            (typeof(OfferDataListEvent), "seeOffers"), (typeof(DisasterInformationEvent), "showDisaster"),
            (typeof(CustomerDataEvent), "showCustomer"), (typeof(Vector3IntEvent), "showUnassigned"),
            (typeof(StringEvent), "showConfirmPopup"), (typeof(BoolEvent), "confirm"), (typeof(BoolEvent), "validBuildingChanged"),
            (typeof(BoolEvent), "validDoorChanged"), (typeof(FloatEvent), "buildingPriceChanged"),
            (typeof(FloatEvent), "showPricePreview"), (typeof(Vector3GOEvent), "lotAdded"),
            (typeof(NotificationEvent), "notification"), (typeof(NotificationEvent), "disposeNotification"),
            (typeof(CarEvent), "requestParkingLot"), (typeof(CarEvent), "leaveParkingLot"),
            (typeof(GameObjectEvent), "parkingLotAdded"), (typeof(GameObjectEvent), "parkingLotRemoved"),
            (typeof(OfferDataEvent), "acceptOffer"), (typeof(RealtorContractEvent), "orderRealtor")
        };
        foreach (var (type, names) in events) A(type, names);

        // Registered under the key clothes. The same asset is also captured here so shops, the
        // products table and the shopper's GoToShop can refer to it directly.
        var clothes = A<ShopCategoryData>("Clothes", c => { c.name = "Clothes"; c.color = Color.blue; c.icon = Sprite.Create("ClothesIcon"); c.floorTile = TileNamed("ClothesFloor"); });
        var shoes = A<ShopCategoryData>("Shoes", c => { c.name = "Shoes"; c.color = Color.red; c.icon = Sprite.Create("ShoesIcon"); c.floorTile = TileNamed("ShoesFloor"); });
        var products = new Dictionary<ShopCategoryData, List<ProductData>>
        {
            [clothes] = new List<ProductData> { Product("Shirt", 20, 1), Product("Jeans", 30, 1) },
            [shoes] = new List<ProductData> { Product("Sneakers", 40, 1), Product("Boots", 60, 3) }
        };
        // Two categories times ratings 1 to 5 gives ten shops in a fixed order. Clothes shops
        // ratings 1 to 5 sit at indices 0 to 4 and shoes shops ratings 1 to 5 at 5 to 9, so
        // shops[5] is "Shoes Shop 1".
        var shops = new List<ShopData>();
        foreach (var category in new[] { clothes, shoes })
            for (int rating = 1; rating <= 5; rating++)
                shops.Add(A<ShopData>(null, s =>
                {
                    // The init lambda runs inside A before the next loop step, so the captured
                    // rating and category hold their current values. For example, category shoes
                    // and rating 3 give "Shoes Shop 3".
                    s.name = $"{category.name} Shop {rating}";
                    s.shopCategoryData = category;
                    s.rating = rating;
                    s.products = products[category];
                    // TileNamed makes a new tile per call, so each shop has its own tile object
                    // named after the shop.
                    s.shopTile = TileNamed(s.name);
                    // Icon and texture are one sprite instance.
                    s.shopIcon = s.shopTexture = Sprite.Create(s.name);
                    s.minSize = 1;
                    s.maxSize = 15;
                }));
        // The list of ten shops becomes the variable's value, reachable under availableshops and
        // shopdatalist.
        Var<ShopDataList, List<ShopData>>("availableShops shopDataList", shops);
        var realtors = new List<RealtorData>
        {
            Realtor("Rita Quick", "Fast and cheap!", RealtorBenefit.NoFilters, 2, 1000, 4),
            Realtor("Carl Category", "The right kind of shop.", RealtorBenefit.CategoryFilters, 3, 2500, 8),
            Realtor("Petra Product", "Exactly what you sell.", RealtorBenefit.ProductFilters, 3, 4000, 15)
        };
        // One list instance is handed to MoneyManager (265), DisplayLoans (357) and the
        // ActiveLoansGoalData below, so all three see the same loan objects.
        var loans = new List<LoanInfoVariable> { Loan("Mall Bank", 20000, 5, 12), Loan("Big Money Corp", 50000, 8, 24) };
        var fire = A<DisasterData>("Fire", d => { d.Icon = Sprite.Create("Fire"); d.Description = "A fire broke out in a lot!"; d.Costs = 25000; });
        var goals = new List<GoalData>
        {
            A<FloatGoalData>(null, g => { g.description = "Have 100.000 € in the bank"; g.comparisonType = ComparisonType.HigherEqual; g.format = "C0"; g.value = 100000; g.variableToWatch = Get<FloatVariable>("mallMoney"); }),
            A<IntGoalData>(null, g => { g.description = "Reach a mall rating of 3"; g.comparisonType = ComparisonType.HigherEqual; g.value = 3; g.variableToWatch = Get<IntVariable>("mallRating"); }),
            A<ActiveLoansGoalData>(null, g => { g.description = "Have no active loan"; g.loanInfos = loans; }),
            A<DisasterBuildingsGoalData>(null, g => g.description = "Have no burning building")
        };
        // Registered by name so that any serialized field named, for example, wallTile or
        // selectedLotTile receives the matching tile during wiring.
        foreach (var name in new[] { "wallTile", "emptyTile", "buildOverlayTile", "expandTile", "selectExpandTile", "releaseTile", "selectReleaseTile", "selectedLotTile" })
            Reg(TileNamed(name), name);
        // The list keeps the order down, left, right, up, and is registered under doortiles.
        Reg(new List<TileBase> { TileNamed("DoorDown"), TileNamed("DoorLeft"), TileNamed("DoorRight"), TileNamed("DoorUp") }, "doorTiles");
        var renderTexture = new RenderTexture { name = "PauseMenuTexture" };

        // The action names added here are the ones indexed later with actions["..."].
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        foreach (var name in new[] { "MousePosition", "PointerPosition", "PrimaryClick", "Cancel", "Click", "Move", "Zoom", "Pause", "Menu" })
            actions.AddAction(name);

        // ---- prefabs ----
        var parkingLotPrefab = Prefab("ParkingLot", "ParkingLot");
        // The prefab root goes through Obj with no parent, so it is in built and its components
        // are wired at the end like any scene object.
        parkingLotPrefab.AddComponent<ParkingLot>();
        parkingLotPrefab.AddComponent<Collider2D>();

        var buildables = new[]
        {
            Buildable("eraser", Category.Environment, PlaceType.Erase, Priced<PricedTile>("EraserPreview", 0)),
            Buildable("grass", Category.Environment, PlaceType.Single, Priced<PricedTile>("Grass", 50)),
            Buildable("tree", Category.Deco, PlaceType.Single, Priced<DecorationTile>("Tree", 200)),
            Buildable("bush", Category.Deco, PlaceType.Single, Priced<DecorationTile>("Bush", 100)),
            Buildable("street", Category.Street, PlaceType.Line, Priced<PricedTile>("Street", 30)),
            Buildable("parkinglot", Category.Street, PlaceType.Single, Priced<PricedGameObjectTile>("ParkingSpace", 500, t => t.gameObject = parkingLotPrefab))
        };

        // Registered as lotPrefab so any serialized field of that name is wired to this object.
        var lotPrefab = Prefab("Lot");
        Reg(lotPrefab, "lotPrefab");
        var lotManager = lotPrefab.AddComponent<LotManager>();
        var lotDetails = lotPrefab.AddComponent<HandleLotDetails>();
        // Each On call adds its own GameEventListener component to the host, so the lot prefab
        // ends up with one listener per event.
        On(lotPrefab, "dayPassed", lotManager.DayPassed);
        // Both handlers are added to one listener's Response, in this order.
        On(lotPrefab, "monthPassed", lotManager.IncreaseMaintenanceLevel, lotManager.ReduceContractLength);
        var acceptOffer = On<OfferData>(lotPrefab, "acceptOffer", lotDetails.SetAcceptedOffer, _ => lotManager.AcceptedContract());
        On<RealtorContract>(lotPrefab, "orderRealtor", lotDetails.SetRealtorOrder);
        On(lotPrefab, "realtorSearchAgain", lotDetails.RealtorSearchAgain);
        On(lotPrefab, "dismissOffers", lotDetails.DismissOffers);
        On(lotPrefab, "closedOfferScreen", lotDetails.ClosedOfferScreen);
        // Children such as the overlay are not put in built. Wire still reaches their components
        // because AllComponents walks the prefab's transform children.
        var overlayObject = Obj("Overlay", lotPrefab);
        var overlay = overlayObject.AddComponent<OverlayManager>();
        overlayObject.AddComponent<SpriteRenderer>();
        overlayObject.AddComponent<Animator>();
        var bubble = Obj("NotificationBubble", lotPrefab);
        // The bubble starts inactive. AllComponents collects inactive objects too, so its fields
        // are still wired.
        bubble.SetActive(false);
        // These field names do not match registry keys (or need values built here), so they are
        // set by name explicitly. The list literal makes fire the only possible disaster.
        Set(lotManager, ("notificationBubble", bubble), ("overlay", overlay), ("emptyLotTexture", Sprite.Create("EmptyLot")),
            ("upkeep", 500), ("possibleDisasters", new List<DisasterData> { fire }));
        Set(lotDetails, ("acceptOfferListener", acceptOffer));
        // Enumerable.Range(0, 6) gives six damage tiles, Wear0 to Wear5. The realtor sprites below
        // follow the same pattern, Realtor0 to Realtor5.
        Set(overlay, ("damageTiles", Enumerable.Range(0, 6).Select(i => (Tile)TileNamed("Wear" + i)).ToArray()),
            ("movingInTile", TileNamed("MovingIn")), ("renovationTile", TileNamed("Renovation")), ("realtorTile", TileNamed("Realtor")),
            ("destroyedTile", TileNamed("Destroyed")), ("disasterTile", TileNamed("Disaster")),
            ("dustParticles", Obj("Dust", overlayObject).AddComponent<ParticleSystem>()),
            ("fireParticles", Obj("Fire", overlayObject).AddComponent<ParticleSystem>()),
            ("phoneSprite", Sprite.Create("Phone")), ("expiringSprite", Sprite.Create("Expiring")), ("offersSprite", Sprite.Create("Offers")),
            ("realtorSprites", Enumerable.Range(0, 6).Select(i => Sprite.Create("Realtor" + i)).ToList()));

        var carPrefab = Prefab("Car");
        Set(carPrefab.AddComponent<Car>(), ("carSprites", new List<Sprite> { Sprite.Create("Car") }));
        carPrefab.AddComponent<NavMeshAgent>().enabled = false;
        carPrefab.AddComponent<SpriteRenderer>();
        carPrefab.AddComponent<Collider2D>();
        var customerPrefab = Prefab("Customer");
        var customer = customerPrefab.AddComponent<CustomerController>();
        Set(customer, ("characterSprites", new List<Sprite> { Sprite.Create("Customer") }));
        customerPrefab.AddComponent<NavMeshAgent>().enabled = false;
        customerPrefab.AddComponent<SpriteRenderer>();
        customerPrefab.AddComponent<Collider2D>();
        // The typed overload looks up the listener class whose base is BaseListener for
        // ContractData.
        On<ContractData>(customerPrefab, "contractExpired", customer.ContractExpired);
        var priceTagPrefab = Prefab("PriceTag");
        priceTagPrefab.AddComponent<PriceTag>();
        priceTagPrefab.AddComponent<TMPro.TextMeshPro>();

        // ---- the world ----
        Obj("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        // The camera sits at z = -10 and is tagged MainCamera.
        var cameraObject = Obj("Main Camera", null, new Vector3(0, 0, -10), "MainCamera");
        var camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 6;
        // The input object is a child of the camera, so it is not in built and is reached through
        // the camera's children.
        var input = Obj("Input", cameraObject);
        // Assigning the action asset lets PlayerInput drive the actions indexed below.
        input.AddComponent<PlayerInput>().actions = actions;
        var cameraControl = input.AddComponent<CameraControl>();
        var tileClicker = input.AddComponent<TileClicker>();
        var pauseTime = input.AddComponent<PauseTime>();
        // OnAction subscribes each handler to started, performed and canceled, so a handler sees
        // every phase of its action.
        OnAction(actions["Click"], tileClicker.ClickEvent);
        OnAction(actions["Move"], cameraControl.MoveCamera);
        OnAction(actions["Zoom"], cameraControl.ZoomCamera);
        OnAction(actions["Pause"], pauseTime.PauseClicked);
        // Besides this listener, three more GameEventListeners react to enterLotBuildingMode on
        // other hosts (288, 298, 325), each added as its own component.
        On(input, "enterLotBuildingMode", tileClicker.EnterBuildMode);

        var grid = Obj("Grid");
        grid.AddComponent<Grid>();
        // Ten tilemaps as children of the grid, looked up by name. A misspelt key later would
        // throw KeyNotFoundException.
        var maps = new[] { "Lots", "Preview", "PreviewDoor", "Floor", "IndoorFloor", "SelectionHighlight", "BuildPreview", "Environment", "Deco", "Street" }
            .ToDictionary(n => n, n => Obj(n, grid).AddComponent<Tilemap>());
        foreach (var map in maps.Values) map.gameObject.AddComponent<TilemapRenderer>();
        var corridor = TileNamed("Corridor");
        // x runs from -1 to 7 inclusive, laying nine corridor tiles in row y = 1 of the
        // IndoorFloor map.
        for (int x = -1; x <= 7; x++) maps["IndoorFloor"].SetTile(new Vector3Int(x, 1), corridor);
        var ground = TileNamed("Ground");
        // x from -9 to -1 and y from -6 to 0 fill a 9 by 7 block, 63 ground tiles in all, all
        // sharing one tile instance.
        for (int x = -9; x <= -1; x++)
            for (int y = -6; y <= 0; y++)
                maps["Floor"].SetTile(new Vector3Int(x, y), ground);

        // Tagged Respawn. It is the walker's destination (259) and the GoToMall target (422).
        var mallEntry = Obj("MallEntry", null, new Vector3(3, 0.5f), "Respawn");
        var mall = Obj("Mall", null, new Vector3(3, 5));
        mall.AddComponent<HandleMallDetails>();
        mall.AddComponent<Collider2D>();
        // The entrance and the customer spawner share the position (-8, -3).
        Obj("Entrance", null, new Vector3(-8, -3), "Entrance").AddComponent<Collider2D>();
        var spawner = Obj("CustomerSpawner", null, new Vector3(-8, -3)).AddComponent<CustomerSpawner>();
        // Prefabs and name pools are set explicitly; the name arrays are the spawner's only source
        // of customer names.
        Set(spawner, ("customerPrefab", customerPrefab), ("carPrefab", carPrefab),
            ("firstnames", new[] { "Anna", "Ben", "Clara", "David", "Eva", "Felix" }),
            ("lastnames", new[] { "Huber", "Maier", "Gruber", "Wagner", "Bauer" }));
        // MonthPassed on the spawner runs whenever the monthPassed GameEvent is raised.
        On(spawner.gameObject, "monthPassed", spawner.MonthPassed);
        var parking = Obj("ParkingLotManager").AddComponent<ParkingLotManager>();
        On<Car>(parking.gameObject, "requestParkingLot", parking.RegisterCar);
        On<Car>(parking.gameObject, "leaveParkingLot", parking.FreeParkingLot);
        On<GameObject>(parking.gameObject, "parkingLotAdded", parking.ParkingLotAdded);
        On<GameObject>(parking.gameObject, "parkingLotRemoved", parking.ParkingLotRemoved);
        // Places two scene parking spaces at x = -5 and x = -4, tagged ParkingLot like the prefab.
        foreach (var x in new[] { -5, -4 })
        {
            var space = Obj("ParkingLot", null, new Vector3(x, -3), "ParkingLot");
            space.AddComponent<ParkingLot>();
            space.AddComponent<Collider2D>();
        }
        var navMesh = Obj("NavMesh");
        navMesh.AddComponent<NavMeshSurface>();
        // The ManageNavmesh component is created and its handler bound in one expression. It lives
        // on the same object as the NavMeshSurface.
        On(navMesh, "updateNavmesh", navMesh.AddComponent<ManageNavmesh>().UpdateNavmesh);
        var walker = Obj("Walker", null, new Vector3(-8, -2));
        // The walker's agent is left enabled, unlike those on the car and customer prefabs.
        walker.AddComponent<Character>().destination = mallEntry;
        walker.AddComponent<NavMeshAgent>();

        var timeManager = Obj("TimeManager");
        timeManager.AddComponent<TimeManager>();
        var money = Obj("MoneyManager").AddComponent<MoneyManager>();
        // Explicit values for MoneyManager; loans is the same list used by the goal and
        // DisplayLoans.
        Set(money, ("loans", loans), ("lowBalanceNotificationThreshold", 10000), ("finalBankruptcyDays", 84), ("moneyIcon", Sprite.Create("Money")));
        On(money.gameObject, "dayPassed", money.DayPassed);
        // MoneyManager's month handler listens to beforeMonthPassed, not monthPassed.
        On(money.gameObject, "beforeMonthPassed", money.MonthPassed);
        var ratingManager = Obj("RatingManager").AddComponent<RatingManager>();
        On(ratingManager.gameObject, "shopMovedIn", ratingManager.CalculateShopsRating);
        var pricePreview = Obj("PricePreview").AddComponent<PricePreview>();
        pricePreview.gameObject.AddComponent<MeshRenderer>();
        pricePreview.gameObject.AddComponent<TMPro.TextMeshPro>();
        On<float>(pricePreview.gameObject, "showPricePreview", pricePreview.ShowPricePreview);
        On(pricePreview.gameObject, "hidePricePreview", pricePreview.HidePricePreview);

        // ---- the UI ----
        var hud = Obj("HUD");
        // Doc attaches a UIDocument loaded from "Assets/UI/HUD.uxml".
        Doc(hud, "HUD");
        hud.AddComponent<DisplayMoney>();
        var date = hud.AddComponent<DisplayDate>();
        var timeControl = hud.AddComponent<TimeControl>();
        var buttons = hud.AddComponent<PermanentButtonsControl>();
        On(hud, "dayPassed", date.UpdateDay);
        On(hud, "monthPassed", date.UpdateMonth);
        On(hud, "pauseGame", timeControl.PauseGame);
        On(hud, "resumeGame", timeControl.ResumeGame);
        On(hud, "slowDown", timeControl.SlowDownGame);
        // One listener calls both handlers in order; the next line undoes them on leaving build
        // mode.
        On(hud, "enterLotBuildingMode", buttons.HideButtons, date.HideDate);
        On(hud, "leaveLotBuildMode", buttons.ShowButons, date.ShowDate);

        var notifications = Obj("Notifications");
        Doc(notifications, "Notifications");
        var notificationManager = notifications.AddComponent<NotificationManager>();
        // Templates are loaded synchronously through Addressables when the scene is built.
        Set(notificationManager, ("notificationTemplate", Uxml("Templates/Notification")));
        On<NotificationData>(notifications, "notification", notificationManager.ReceivedNotification);
        On<NotificationData>(notifications, "disposeNotification", notificationManager.DisposeNotification);
        On(notifications, "dayPassed", notificationManager.DayPassed);
        On(notifications, "enterLotBuildingMode", notificationManager.HideNotifications);
        On(notifications, "leaveLotBuildMode", notificationManager.ShowNotifications);

        // The info panel root carries DisplayInformation. The panel components go on its child
        // Panels so they share one object.
        var infoPanel = Obj("InfoPanel");
        Doc(infoPanel, "InfoPanel");
        var display = infoPanel.AddComponent<DisplayInformation>();
        var panels = Obj("Panels", infoPanel);
        Set(panels.AddComponent<DisplayContractInformation>(), ("productEntryTemplate", Uxml("CustomElements/ProductTemplate")));
        Set(panels.AddComponent<DisplayMallInformation>(), ("trendRisingColor", Color.green), ("trendFallingColor", Color.red), ("trendStayingColor", Color.gray));
        var empty = panels.AddComponent<DisplayEmptyInformation>();
        // Set explicitly because Wire would pick another event: Key("showOffersEvent") gives
        // "showoffers", which matches the showOffers event. Once this field is non-null, Wire
        // leaves it alone.
        Set(empty, ("showOffersEvent", Get<OfferDataListEvent>("seeOffers")));
        panels.AddComponent<DisplayLotInformation>();
        panels.AddComponent<DisplayDisasterInformation>();
        panels.AddComponent<DisplayDestroyedLotInformation>();
        panels.AddComponent<DisplayLotUnplaceable>();
        Set(panels.AddComponent<DisplayCustomerInformation>(), ("shoppingListEntryTemplate", Uxml("Templates/ShoppingListEntry")),
            ("emptyCheckmark", Texture("EmptyCheckmark")), ("filledCheckmark", Texture("FilledCheckmark")), ("emptyHeart", Texture("EmptyHeart")),
            ("filledHeart", Texture("FilledHeart")), ("curios", Texture("Curious")));
        // The only placeable object is the lot prefab's HandleLotDetails, stored as a
        // BuildingHandler.
        Set(panels.AddComponent<DisplayUnassignedInformation>(), ("buttonTemplate", Uxml("Templates/UnassignedButton")),
            ("placeableObjects", new List<BuildingHandler> { lotDetails }));
        panels.AddComponent<DisplayLotRenovation>();
        panels.AddComponent<RatingInfoPopup>();
        // Resolved through the key showmallinformation, which is also reachable as
        // selectedcompanyinformation.
        On(infoPanel, "showMallInformation", display.ShowMallInformation);
        On(infoPanel, "showRealtorSearching", display.ShowRealtorSeachingInformation);
        On(infoPanel, "showLotDestroyed", display.ShowLotDestroyedInformation);
        On(infoPanel, "showLotUnavailable", display.ShowUnplaceableInformation);
        On(infoPanel, "showRenovating", display.ShowRenovationInformation);
        On(infoPanel, "enterLotBuildingMode", display.HideInformationScreens);
        On<int>(infoPanel, "showEmpty", display.ShowEmptyInformation);
        On<ContractData>(infoPanel, "showContract", display.ShowContractInformation);
        On<ContractData>(infoPanel, "showMovingIn", display.ShowMovingInInformation);
        On<List<OfferData>>(infoPanel, "showOffers", display.ShowOffersInformation);
        On<DisasterInformation>(infoPanel, "showDisaster", display.ShowDisasterInformation);
        On<CustomerData>(infoPanel, "showCustomer", display.ShowCustomerInformation);
        On<Vector3Int>(infoPanel, "showUnassigned", display.ShowUnassignedInformation);
        // This listener sits on Panels, not on the InfoPanel root, next to the component it calls.
        On(panels, "leaveLotBuildMode", empty.EnableScreen);

        var build = Obj("Build");
        // BuildCreator receives its camera, maps and price tag prefab explicitly.
        Set(build.AddComponent<BuildCreator>(), ("cameraObj", camera), ("previewMap", maps["BuildPreview"]), ("environmentMap", maps["Environment"]),
            ("decoMap", maps["Deco"]), ("streetMap", maps["Street"]), ("priceTagPrefab", priceTagPrefab));
        var buildMenu = Obj("BuildMenu", build);
        Doc(buildMenu, "BuildMenu");
        var buildHandler = buildMenu.AddComponent<BuildHandler>();
        Set(buildHandler, new[] { "eraser", "grass", "tree", "bush", "street", "parkinglot" }.Zip(buildables, (n, b) => (n, (object)b)).ToArray());
        On(buildMenu, "showBuildingMenu", buildHandler.ToggleBuildScreen);

        var lotBuild = Obj("LotBuild");
        Doc(lotBuild, "LotBuild");
        // The LotBuildScreen component is created inline and its ShowLotBuildMenu bound to
        // enterLotBuildingMode.
        On(lotBuild, "enterLotBuildingMode", lotBuild.AddComponent<LotBuildScreen>().ShowLotBuildMenu);

        // Popup gives the root the shared Popup document and a ScreenContainer. The info screens
        // below are children of this root.
        var infoPopup = Popup("InfoPopup");
        Set(infoPopup.AddComponent<InfoPopup>(), ("infoPopupTemplate", Uxml("Templates/InfoPopup")));
        var overview = Obj("Overview", infoPopup).AddComponent<OverviewScreen>();
        Set(overview, ("overviewTemplate", Uxml("Templates/Overview")));
        var moneyScreen = Obj("Money", infoPopup).AddComponent<MoneyScreen>();
        Set(moneyScreen, ("moneyScreenTemplate", Uxml("Templates/MoneyScreen")));
        var transactions = Obj("Transactions", infoPopup).AddComponent<DisplayTransactions>();
        Set(transactions, ("transactionMonthListTemplate", Uxml("Templates/TransactionMonth")));
        // The transactions list reacts to monthPassed on its own child object.
        On(transactions.gameObject, "monthPassed", transactions.MoveListsByOneMonth);
        // DisplayLoans gets the same loan list as MoneyManager.
        Set(Obj("Loans", infoPopup).AddComponent<DisplayLoans>(), ("loanInfoTemplate", Uxml("Templates/LoanInfo")), ("loanInfos", loans));
        Set(Obj("LotList", infoPopup).AddComponent<LotListInfoScreen>(), ("lotInfoContainer", Uxml("Templates/LotList")), ("lotInfoTemplate", Uxml("Templates/LotInfo")));
        Set(Obj("Marketing", infoPopup).AddComponent<MarketingScreen>(), ("marketingScreen", Uxml("Templates/Marketing")));
        On(infoPopup, "showInformation", overview.ShowOverviewScreen);
        On(infoPopup, "showMoneyScreen", moneyScreen.ShowMoneyScreen);

        var realtorPopup = Popup("RealtorPopup");
        var realtorScreen = realtorPopup.AddComponent<RealtorScreen>();
        Set(realtorScreen, ("realtorScreenContainer", Uxml("Templates/RealtorScreen")), ("singleRealtorTemplate", Uxml("Templates/Realtor")),
            ("filterToggleTemplate", Uxml("CustomElements/FilterToggle")), ("realtors", realtors));
        // The typed IntEvent showRealtorScreen carries an int into ShowRealtorScreen.
        On<int>(realtorPopup, "showRealtorScreen", realtorScreen.ShowRealtorScreen);

        var offersPopup = Popup("OffersPopup");
        var offers = offersPopup.AddComponent<ShowContractOffers>();
        Set(offers, ("contractOfferScreen", Uxml("Templates/Offers")), ("contractOfferTemplate", Uxml("Templates/Offer")));
        On<List<OfferData>>(offersPopup, "seeOffers", offers.ShowOffers);

        // Range(0, 4) gives four images, MoneyGuy0 to MoneyGuy3.
        Set(Popup("WelcomePopup").AddComponent<WelcomeScreen>(), ("welcomeScreenTemplate", Uxml("Templates/Welcome")),
            ("moneyGuyImages", Enumerable.Range(0, 4).Select(i => Sprite.Create("MoneyGuy" + i)).ToList()));

        var finishedPopup = Popup("FinishedPopup");
        var finished = finishedPopup.AddComponent<FinishedGameScreen>();
        Set(finished, ("successTemplate", Uxml("Templates/Success")), ("failedTemplate", Uxml("Templates/Failure")));
        On(finishedPopup, "success", finished.ShowSuccessScreen);
        On(finishedPopup, "failedLevel", finished.ShowFailureScreen);

        // Built with Obj and Doc rather than Popup, so it has no ScreenContainer.
        var confirmPopup = Obj("ConfirmPopup");
        Doc(confirmPopup, "ConfirmPopup");
        On<string>(confirmPopup, "showConfirmPopup", confirmPopup.AddComponent<ConfirmPopup>().ShowConfirmPopup);

        var pauseMenuObject = Obj("PauseMenu");
        Doc(pauseMenuObject, "PauseMenu");
        var pauseMenu = pauseMenuObject.AddComponent<PauseMenu>();
        Set(pauseMenu, ("renderTexture", renderTexture));
        // Only the performed phase opens the pause menu, and the lambda ignores the callback
        // context, unlike the OnAction bindings.
        actions["Menu"].performed += _ => pauseMenu.ShowPauseMenu();

        var pauseFrameObject = Obj("PauseFrame");
        // The document starts disabled and is handed to PauseFrame, which owns enabling it.
        var pauseFrameDocument = Doc(pauseFrameObject, "PauseFrame");
        pauseFrameDocument.enabled = false;
        Set(pauseFrameObject.AddComponent<PauseFrame>(), ("document", pauseFrameDocument));

        var goalsObject = Obj("Goals");
        Doc(goalsObject, "Goals");
        Set(goalsObject.AddComponent<GoalManager>(), ("goalTemplate", Uxml("Templates/Goal")), ("goals", goals),
            ("unfinishedColor", Color.red), ("finishedColor", Color.green));

        // The panel shows on entering lot build mode and hides on leaving it.
        var activePanel = Obj("ActivePanel");
        Doc(activePanel, "ActivePanel");
        var toggle = activePanel.AddComponent<ActivePanelToggle>();
        On(activePanel, "enterLotBuildingMode", toggle.ShowPanel);
        On(activePanel, "leaveLotBuildMode", toggle.HidePanel);

        // ---- the lots, placed from their data when the scene starts ----
        var shopsRoot = Obj("Shops");
        // Lot "A" sits at (0.5, 2.5) and holds shops[0], "Clothes Shop 1". It has rent 1500,
        // commission 0.03, 4 months left and maintenance 20, with one extra cell at (1, 0, 0).
        Lot(shopsRoot, "A", 0, shops[0], 1500, 0.03f, 4, 20, false, new Vector3Int(1, 0, 0));
        // Lots with a null shop and zero rent, commission and length carry no contract. They
        // differ only in position and maintenance.
        Lot(shopsRoot, "B", 2, null, 0, 0, 0, 10, false);
        Lot(shopsRoot, "C", 3, null, 0, 0, 0, 10, false);
        Lot(shopsRoot, "D", 4, null, 0, 0, 0, 85, false);
        Lot(shopsRoot, "E", 5, shops[5], 1200, 0.03f, 12, 88, false);
        // The only lot built with destroyed set to true.
        Lot(shopsRoot, "F", 6, null, 0, 0, 0, 100, true);

        // ---- the goal-planning shopper ----
        var shopper = Obj("Shopper", null, new Vector3(-6, -2));
        // The shopper's agent stays enabled, unlike the prefab agents.
        shopper.AddComponent<Customer>();
        shopper.AddComponent<NavMeshAgent>();
        // No precondition; reaching the mall entry sets hasArrived = 1.
        Planned(shopper.AddComponent<GoToMall>(), mallEntry, null, "hasArrived");
        // Needs atMall = 1 and produces hasClothes = 1. Its category and rating are set after
        // Planned, whose return value is the same action.
        Set(Planned(shopper.AddComponent<GoToShop>(), null, "atMall", "hasClothes"), ("shopCategoryData", clothes), ("rating", 1));
        Set(Planned(shopper.AddComponent<GoToShoesShop>(), null, "atMall", "hasShoes"), ("shopCategoryData", shoes), ("rating", 1));
        // LeaveMall gets no Planned call and keeps its own state lists.
        shopper.AddComponent<LeaveMall>();

        // Assets are wired before components, so a field on one asset can receive another
        // registered asset.
        foreach (var asset in assets) Wire(asset);
        // SelectMany over the root objects visits each root's components and every descendant's,
        // including inactive ones.
        foreach (var component in built.SelectMany(AllComponents)) Wire(component);
    }

    // ---- helpers: what Unity's asset files and inspector would hold ----

    private T A<T>(string names, Action<T> init = null) where T : ScriptableObject => (T)A(typeof(T), names, o => init?.Invoke((T)o));

    /// <summary>
    /// Creates and records the asset, then names it after the first word or, when names is null,
    /// after the type. For "customers customerDataList" the asset is named customers and registered
    /// under customers and customerdatalist. With null names nothing is registered, so the asset is
    /// reachable only through the reference returned.
    /// </summary>
    private ScriptableObject A(Type type, string names, Action<object> init = null)
    {
        var asset = ScriptableObject.CreateInstance(type);
        assets.Add(asset);
        asset.name = names?.Split(' ')[0] ?? type.Name;
        // Init runs before registration, so a Get made inside init cannot find this asset yet.
        init?.Invoke(asset);
        // Reg overwrites, so a second asset registered under an existing key replaces the first
        // for every later Get and for Wire.
        if (names != null) Reg(asset, names.Split(' '));
        return asset;
    }

    /// <summary>
    /// The value goes into the asset's _value field through Player.Set inside init, so it is in
    /// place before the asset is registered.
    /// </summary>
    private void Var<TVariable, TValue>(string names, TValue value) where TVariable : BaseVariable<TValue> =>
        A<TVariable>(names, v => Player.Set(v, "_value", value));

    /// <summary>
    /// Goes through Key, so "showMallInformation" and "showmallinformation" find the same entry. It
    /// throws KeyNotFoundException for an unregistered name and InvalidCastException when the type
    /// does not fit.
    /// </summary>
    private T Get<T>(string name) => (T)shared[Key(name)];

    /// <summary>
    /// Every name is normalised with Key; the indexer replaces any earlier value under the same
    /// key.
    /// </summary>
    private void Reg(object value, params string[] names)
    {
        foreach (var name in names) shared[Key(name)] = value;
    }

    /// <summary>
    /// Lowercases the name and drops a trailing "event". For example, "dayPassedEvent" and
    /// "dayPassed" both give "daypassed". A bare "event" is only five characters long and stays as
    /// is.
    /// </summary>
    private static string Key(string name)
    {
        name = name.ToLowerInvariant();
        return name.EndsWith("event") && name.Length > 5 ? name.Substring(0, name.Length - 5) : name;
    }

    /// <summary>Sets every serialized field still empty whose name names a shared asset of a fitting type.</summary>
    private void Wire(object target)
    {
        // Walks from the object's own class up its bases. It stops on reaching a type from the
        // assembly that defines Component, so engine base classes are not scanned.
        for (var type = target.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
        {
            // DeclaredOnly makes each level report only its own fields. That way private fields of
            // base classes are visited once, at their own level.
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public fields or those marked SerializeField are considered, the same
                // fields the inspector would show.
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                var current = field.GetValue(target);
                // A field counts as empty when it is null or is a list with no items. Empty arrays
                // are excluded, so an empty array field keeps its value while an empty List gets
                // replaced.
                bool isEmpty = current == null || (current is IList list && list.Count == 0 && !(current is Array));
                // The type test skips mismatches. A FloatVariable field named mallRating would
                // stay empty, because that key holds an IntVariable.
                if (isEmpty && shared.TryGetValue(Key(field.Name), out var value) && field.FieldType.IsInstanceOfType(value))
                    field.SetValue(target, value);
            }
        }
    }

    private static void Set(object target, params (string field, object value)[] fields)
    {
        // Each pair goes to Player.Set by field name, in the given order.
        foreach (var (field, value) in fields) Player.Set(target, field, value);
    }

    /// <summary>
    /// The tag is set before parenting. Only parentless objects go into built.
    /// </summary>
    private GameObject Obj(string name, GameObject parent = null, Vector3? position = null, string tag = null)
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        // Passing false to SetParent keeps the local transform, and the position is assigned after
        // parenting. So position always sets the world position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        else built.Add(go);
        if (position.HasValue) go.transform.position = position.Value;
        return go;
    }

    /// <summary>
    /// The object is made by Obj with no parent, so the prefab root is recorded in built before
    /// Player.MakePrefab receives it.
    /// </summary>
    private GameObject Prefab(string name, string tag = null) => Player.MakePrefab(Obj(name, null, null, tag));

    /// <summary>
    /// Blocks until Addressables has loaded the asset. "Templates/Goal" maps to the address
    /// "Assets/UI/Templates/Goal.uxml".
    /// </summary>
    private static VisualTreeAsset Uxml(string name) => Addressables.LoadAssetAsync<VisualTreeAsset>($"Assets/UI/{name}.uxml").WaitForCompletion();

    private static UIDocument Doc(GameObject go, string uxml)
    {
        var document = go.AddComponent<UIDocument>();
        document.visualTreeAsset = Uxml(uxml);
        return document;
    }

    /// <summary>
    /// Every popup shares the "Popup" document and gets a ScreenContainer. Callers add the specific
    /// screen component.
    /// </summary>
    private GameObject Popup(string name)
    {
        var popup = Obj(name);
        Doc(popup, "Popup");
        popup.AddComponent<ScreenContainer>();
        return popup;
    }

    /// <summary>
    /// The event must already be registered as a GameEvent. Handlers are added to the new
    /// listener's Response in argument order.
    /// </summary>
    private void On(GameObject host, string eventName, params UnityAction[] handlers)
    {
        var listener = host.AddComponent<GameEventListener>();
        listener.Event = Get<GameEvent>(eventName);
        foreach (var handler in handlers) listener.Response.AddListener(handler);
    }

    /// <summary>Adds the typed listener component of GenericUnityEvents.cs for T, its Response calling the handlers.</summary>
    private Component On<T>(GameObject host, string eventName, params UnityAction<T>[] handlers)
    {
        // Searches the assembly for the first class whose direct base is BaseListener with T as
        // its first type argument; for On<Car> that is the Car listener. If no such class exists,
        // First throws InvalidOperationException.
        var listenerType = typeof(GameEventListener).Assembly.GetTypes().First(t =>
            t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(BaseListener<,,>) && b.GetGenericArguments()[0] == typeof(T));
        var listener = host.AddComponent(listenerType);
        // The event is fetched as BaseEvent<T>, so the registered asset must derive from it for
        // this T.
        Player.Set(listener, "Event", Get<BaseEvent<T>>(eventName));
        // Response is a non-public field declared on the generic base, hence the reflection
        // through listenerType.BaseType.
        var response = (UnityEvent<T>)listenerType.BaseType.GetField("Response", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listener);
        foreach (var handler in handlers) response.AddListener(handler);
        return listener;
    }

    /// <summary>PlayerInput's Unity events reach their handler in all three phases.</summary>
    private static void OnAction(InputAction action, Action<InputAction.CallbackContext> handler)
    {
        action.started += handler;
        action.performed += handler;
        action.canceled += handler;
    }

    /// <summary>
    /// A new tile per call; two calls with the same name give two distinct tiles.
    /// </summary>
    private static Tile TileNamed(string name)
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        tile.name = name;
        return tile;
    }

    /// <summary>
    /// The price goes in through Player.Set before init runs, so init can still change the tile.
    /// The parking space, for instance, gets its game object there.
    /// </summary>
    private static T Priced<T>(string name, float price, Action<T> init = null) where T : PricedTile
    {
        var tile = ScriptableObject.CreateInstance<T>();
        tile.name = name;
        Player.Set(tile, "price", price);
        init?.Invoke(tile);
        return tile;
    }

    /// <summary>
    /// Each call makes a new sprite and returns only its texture.
    /// </summary>
    private static Texture2D Texture(string name) => Sprite.Create(name).texture;

    /// <summary>
    /// Made through A with null names, so the buildable is not registered. Its name starts as the
    /// type name and is then replaced with the given name.
    /// </summary>
    private OutsideObjectBase Buildable(string name, Category category, PlaceType placeType, PricedTile tile)
    {
        var buildable = A<OutsideObjectBase>(null);
        buildable.name = name;
        Set(buildable, ("category", category), ("placeType", placeType), ("tileBase", tile));
        return buildable;
    }

    private ProductData Product(string name, int price, int minRating) =>
        A<ProductData>(null, p => { p.name = name; p.basePrice = price; p.icon = Sprite.Create(name); p.minRating = minRating; });

    /// <summary>
    /// Benefit stores the enum name as text, for example "NoFilters", next to the enum value
    /// itself.
    /// </summary>
    private RealtorData Realtor(string name, string slogan, RealtorBenefit benefit, int offers, int price, int maxSize) =>
        A<RealtorData>(null, r =>
        {
            r.Name = name;
            r.Slogan = slogan;
            r.Benefit = benefit.ToString();
            r.BenefitType = benefit;
            r.OffersPerWeek = offers;
            r.Price = price;
            r.MaxShopSize = maxSize;
            r.Image = Sprite.Create(name);
        });

    private LoanInfoVariable Loan(string company, int amount, int interest, int months) =>
        A<LoanInfoVariable>(null, l =>
        {
            l.CompanyName = company;
            // The logo texture is built from the company string passed in.
            l.CompanyLogo = Texture(company);
            l.MaximumAmount = amount;
            l.Interest = interest;
            l.Duration = months;
        });

    /// <summary>
    /// Places a LotDataSetter child of parent at (x + 0.5, 2.5), so lot "C" with x = 3 lands at
    /// (3.5, 2.5). All lot data goes in through Set.
    /// </summary>
    private void Lot(GameObject parent, string name, int x, ShopData shop, float rent, float commission, int months, int maintenance,
                     bool destroyed, params Vector3Int[] additionalPositions)
    {
        var setter = Obj(name, parent, new Vector3(x + 0.5f, 2.5f)).AddComponent<LotDataSetter>();
        // The params array becomes a List, so a lot with no extra positions gets an empty list.
        // The entrance shift is the same for all lots.
        Set(setter, ("shopData", shop), ("rent", rent), ("commission", commission), ("contractLength", months),
            ("maintenanceLevel", maintenance), ("destroyed", destroyed), ("additionalPositions", additionalPositions.ToList()),
            ("entranceShift", new Vector3(0, -0.5f, 0)));
    }

    /// <summary>
    /// Fills a planner action's target and state lists. A null key gives an empty list, otherwise
    /// one WorldState with value 1. GoToMall, for example, gets no preconditions and afterEffects
    /// [hasArrived = 1].
    /// </summary>
    private static T Planned<T>(T action, GameObject target, string precondition, string effect) where T : GAction
    {
        List<WorldState> States(string key) => key == null ? new List<WorldState>() : new List<WorldState> { new WorldState { key = key, value = 1 } };
        action.target = target;
        Set(action, ("preConditions", States(precondition)), ("afterEffects", States(effect)));
        return action;
    }

    /// <summary>The components of an object and all its descendants, active or not.</summary>
    private static IEnumerable<Component> AllComponents(GameObject go) =>
        go.GetComponents<Component>().Concat(Enumerable.Range(0, go.transform.childCount)
            .SelectMany(i => AllComponents(go.transform.GetChild(i).gameObject)));
}
