/*
 * Turns mouse clicks on the lot tilemap into a mode-driven lot editor. In Select mode a click
 * picks a lot or an unassigned cell. The Expand, Release and Door modes, entered through game
 * events, let the player queue tiles to add, queue tiles to release and pick a new entrance for
 * the active lot. The two queued position lists are read by every highlight, validation and price
 * method together with the active lot's current tiles. ConfirmBuild charges the price, rewrites
 * the cell-to-lot dictionary and returns to Select, while leaving build mode discards the queued
 * changes; most steps dereference activeLot, so a lot must be selected first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;

public class TileClicker : MonoBehaviour
{
    [SerializeField] private Vector3GOEvent lotAddedEvent;

    [SerializeField] private GameObjectVariable selectedObject;
    [SerializeField] private FloatVariable mallMoney;
    [SerializeField] private TransactionData transactionData;
    [SerializeField] private BoolVariable handledClick;

    [Header("Show Screen Events")]
    [SerializeField] private GameEvent showMallInformationEvent;

    [SerializeField] private Vector3IntEvent showUnassignedEvent;
    
    [Header("Build Events")]
    [SerializeField] private GameEvent leaveLotBuildMode;

    [SerializeField] private GameEvent expandSelectedLot;
    [SerializeField] private GameEvent releaseSelectedLot;
    [SerializeField] private GameEvent setDoorEvent;
    [SerializeField] private GameEvent confirmBuildSelectedLot;

    [SerializeField] private BoolEvent validBuildingChanged;
    [SerializeField] private BoolEvent validDoorChanged;

    [SerializeField] private FloatEvent buildingPriceChanged;

    [Header("Building prices")]
    [SerializeField] private float expandingLotPrice = 2000;
    [SerializeField] private float releasingLotPrice = 1000;

    [Header("Preview tiles")]
    [SerializeField] private Tile buildOverlayTile;

    [SerializeField] private Tile expandTile;
    [SerializeField] private Tile selectExpandTile;
    [SerializeField] private Tile releaseTile;
    [SerializeField] private Tile selectReleaseTile;
    [SerializeField] private List<TileBase> doorTiles;

    [Header("Selected Tile")]
    [SerializeField] private Tile selectedLotTile;

    private List<Vector3Int> selectedExpandTilePositions = new List<Vector3Int>();
    private List<Vector3Int> selectedReleaseTilePositions = new List<Vector3Int>();

    private PlayerInput playerInput;
    private InputAction pointerPosition;

    private ClickerState clickerState;
    /// <summary>
    /// Maps each registered lot cell to the lot that owns it. A null value marks a registered cell
    /// that belongs to no lot, and a missing key means the cell is not a lot cell at all.
    /// </summary>
    private Dictionary<Vector3Int, BuildingHandler> lots = new Dictionary<Vector3Int, BuildingHandler>();
    private BuildingHandler activeLot;

    private Tilemap lotMap;
    private Tilemap previewMap;
    private Tilemap previewDoorMap;
    private Tilemap outdoorMap;
    private Tilemap indoorMap;

    private Tilemap selectionHighlightMap;

    private Vector3Int selectedDoorPosition;
    private Vector3 doorDirection;

    private bool changedDoor;
    private bool releaseFullLot;

    /// <summary>
    /// The four orthogonal steps, in the order up, right, down, left. Neighbours are reached by
    /// subtracting them, and half of one gives a door direction such as (0, 0.5, 0).
    /// </summary>
    private readonly Vector3Int[] neighbourPositions =
        { Vector3Int.up, Vector3Int.right, Vector3Int.down, Vector3Int.left };

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        pointerPosition = playerInput.actions["PointerPosition"];
        lotAddedEvent.RegisterListener(RegisterLot);
        
        expandSelectedLot.RegisterListener(ExpandSelectedLot);
        releaseSelectedLot.RegisterListener(ReleaseSelectedLot);
        setDoorEvent.RegisterListener(SetDoorSelected);
        confirmBuildSelectedLot.RegisterListener(ConfirmBuild);

        lotMap = GameObject.Find("Lots").GetComponent<Tilemap>();
        previewMap = GameObject.Find("Preview").GetComponent<Tilemap>();
        previewDoorMap = GameObject.Find("PreviewDoor").GetComponent<Tilemap>();
        // Only these two lookups tolerate a missing object. Door highlighting and door checks then
        // use whichever floor map exists, preferring the indoor one.
        outdoorMap = GameObject.Find("Floor")?.GetComponent<Tilemap>();
        indoorMap = GameObject.Find("IndoorFloor")?.GetComponent<Tilemap>();
        selectionHighlightMap = GameObject.Find("SelectionHighlight").GetComponent<Tilemap>();

        selectedObject.valueChanged.AddListener(() =>
        {
            if (selectedObject.Value == activeLot)
            {
                return;
            }

            // Selections without a BuildingHandler leave activeLot and the highlight unchanged.
            // Door fields are reloaded only when the selection moves to a different lot.
            if (selectedObject.Value.TryGetComponent(out BuildingHandler activeLotHandler))
            {
                if (activeLotHandler != activeLot)
                {
                    (selectedDoorPosition, doorDirection) = activeLotHandler.GetEntrance();
                }

                activeLot = activeLotHandler;
                DrawBorderSelection();
            }
        });

        leaveLotBuildMode.RegisterListener(() =>
        {
            previewMap.ClearAllTiles();
            previewDoorMap.ClearAllTiles();
            selectedExpandTilePositions.Clear();
            selectedReleaseTilePositions.Clear();
            // The lot's own stored entrance is passed back to SetEntrance and then reloaded into
            // the door fields, which drops any door picked in Door mode.
            activeLot.SetEntrance(activeLot.GetEntrance().position, activeLot.GetEntrance().direction);
            (selectedDoorPosition, doorDirection) = activeLot.GetEntrance();
            clickerState = ClickerState.Select;
            DrawBorderSelection();
        });

        clickerState = ClickerState.Select;
    }

    private void Update()
    {
        // handledClick stays true from a handled click until the left button is released, so other
        // listeners can tell that the tile map consumed the press.
        if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            handledClick.Value = false;
        }
    }

    public void ClickEvent(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;

        // Build is a holding state where clicks do nothing, until a mode event, a confirm or
        // leaving build mode changes the state.
        if (clickerState == ClickerState.Build)
            return;

        Vector2 mousePos = pointerPosition.ReadValue<Vector2>();
        // A click over the UI panel stops here, before the highlight is cleared or handledClick is
        // set.
        if (MouseHoverUI(mousePos))
            return;

        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(mousePos);
        selectionHighlightMap.ClearAllTiles();

        handledClick.Value = true;

        switch (clickerState)
        {
            case ClickerState.Select:
                Vector3Int cell = lotMap.WorldToCell(worldPosition);
                // A cell with a null owner is highlighted and reported as unassigned. An owned
                // cell makes its lot active and loads its entrance. A non-lot cell falls back to
                // mall information and clears activeLot.
                if (lots.ContainsKey(cell))
                {
                    if (lots[cell] == null)
                    {
                        selectionHighlightMap.SetTile(cell, selectedLotTile);
                        showUnassignedEvent.Raise(cell);
                    }
                    else
                    {
                        activeLot = lots[cell];
                        activeLot.GetComponent<HandleLotDetails>().DirectClick();
                        changedDoor = false;

                        (Vector3Int position, Vector3 direction) = activeLot.GetEntrance();
                        selectedDoorPosition = position;
                        doorDirection = direction;
                        DrawBorderSelection();
                    }
                }
                else
                {
                    selectedObject.Value = gameObject;
                    showMallInformationEvent.Raise();
                    activeLot = null;
                }
                break;

            case ClickerState.Expand:
                Vector3Int positionExpandTile = previewMap.WorldToCell(worldPosition);
                // Only cells that show a preview tile react. If the cell is queued for release, it
                // is removed from both lists. That means clicking a pending release cancels it
                // rather than turning it into an expansion.
                if (previewMap.GetTile(positionExpandTile) != null)
                {
                    if (selectedExpandTilePositions.Contains(positionExpandTile))
                    {
                        selectedExpandTilePositions.Remove(positionExpandTile);
                    }
                    else
                    {
                        selectedExpandTilePositions.Add(positionExpandTile);
                    }

                    if (selectedReleaseTilePositions.Contains(positionExpandTile))
                    {
                        selectedReleaseTilePositions.Remove(positionExpandTile);
                        selectedExpandTilePositions.Remove(positionExpandTile);
                    }

                    HighlightExpandableTiles();
                    CheckFullRelease();

                    validBuildingChanged.Raise(CheckConnectedTiles());
                    validDoorChanged.Raise(CheckCorrectDoor());
                }

                // Redrawing and repricing run even when the click missed every preview tile.
                DrawBorderSelection();
                CalculateConstructionPrice();
                break;

            case ClickerState.Release:
                // If the lot refuses release, Release-mode clicks are ignored entirely, with no
                // redraw.
                if (!activeLot.CanBeReleased())
                {
                    return;
                }

                Vector3Int removePosition = lotMap.WorldToCell(worldPosition);
                // Clicking a cell of the active lot toggles it in the release list. Any click on a
                // pending expansion cell, inside the lot or not, takes it off the expand list.
                if (activeLot.GetTilePositions().Contains(removePosition))
                {
                    if (selectedReleaseTilePositions.Contains(removePosition))
                    {
                        selectedReleaseTilePositions.Remove(removePosition);
                    }
                    else
                    {
                        selectedReleaseTilePositions.Add(removePosition);
                    }

                    if (selectedExpandTilePositions.Contains(removePosition))
                    {
                        selectedExpandTilePositions.Remove(removePosition);
                    }

                    CheckFullRelease();

                    validBuildingChanged.Raise(CheckConnectedTiles());
                    validDoorChanged.Raise(CheckCorrectDoor());
                }

                if (selectedExpandTilePositions.Contains(removePosition))
                {
                    selectedExpandTilePositions.Remove(removePosition);

                    CheckFullRelease();

                    validBuildingChanged.Raise(CheckConnectedTiles());
                    validDoorChanged.Raise(CheckCorrectDoor());
                }

                HighlightReleasableTiles();
                DrawBorderSelection();
                CalculateConstructionPrice();
                break;

            case ClickerState.Door:
                Vector3Int positionDoorTile = previewMap.WorldToCell(worldPosition);
                if (previewMap.GetTile(positionDoorTile) != null)
                {
                    // Clicking the current door cell again rotates the door to the next side that
                    // borders floor. Clicking a new cell takes the first such side in up, right,
                    // down, left order.
                    if (selectedDoorPosition == positionDoorTile)
                    {
                        SetDoorRotation(true);
                    }
                    else
                    {
                        selectedDoorPosition = positionDoorTile;
                        SetDoorRotation();
                    }

                    changedDoor = true;
                    validDoorChanged.Raise(CheckCorrectDoor());
                }

                DrawBorderSelection();
                DrawDoor();
                break;
        }
    }

    public void MouseMoveEvent(InputAction.CallbackContext context)
    {
    }

    /// <summary>
    /// Only the active lot's committed tiles are outlined, not the queued changes, and activeLot
    /// must not be null.
    /// </summary>
    private void DrawBorderSelection()
    {
        selectionHighlightMap.ClearAllTiles();
        foreach (Vector3Int selectTilePosition in activeLot.GetTilePositions())
        {
            selectionHighlightMap.SetTile(selectTilePosition, selectedLotTile);
        }
    }

    /// <summary>
    /// A later registration of the same cell overwrites the earlier owner. A lot object without a
    /// BuildingHandler stores null, which marks the cell as unassigned.
    /// </summary>
    public void RegisterLot((Vector3Int cell, GameObject lotObject) tuple)
    {
        lots[tuple.cell] = tuple.lotObject.GetComponent<BuildingHandler>();
    }

    /// <summary>
    /// Only a raycast hit on an object named "PanelSettings" counts as UI. Hovering any other
    /// event-system object does not block the click.
    /// </summary>
    private bool MouseHoverUI(Vector2 mousePos)
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            List<RaycastResult> hitObjs = new List<RaycastResult>();
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = mousePos;
            EventSystem.current.RaycastAll(ped, hitObjs);
            foreach (RaycastResult hitObj in hitObjs)
            {
                if (hitObj.gameObject.name.Equals("PanelSettings"))
                    return true;
            }
        }

        return false;
    }
    
    public void EnterBuildMode()
    {
        clickerState = ClickerState.Build;
    }

    private void ExpandSelectedLot()
    {
        clickerState = ClickerState.Expand;
        HighlightExpandableTiles();
    }

    private void ReleaseSelectedLot()
    {
        clickerState = ClickerState.Release;
        HighlightReleasableTiles();
    }

    private void SetDoorSelected()
    {
        clickerState = ClickerState.Door;
        // The lot's current entrance is hidden while the candidate door cells are shown.
        activeLot.HideEntrance();
        HighlightDoorTiles();
    }

    private void ConfirmBuild()
    {
        previewMap.ClearAllTiles();

        // The price has to be computed before the lists are applied, because it reads lots to find
        // each queued cell's previous owner.
        float costs = CalculateConstructionPrice();
        mallMoney.Value -= costs;
        transactionData.AddTransaction(TransactionType.Construction, costs * -1);

        foreach (Vector3Int tilePositionExpand in selectedExpandTilePositions)
        {
            // An expanded cell taken from another lot is first removed from that lot, then
            // reassigned to the active lot.
            if (lots[tilePositionExpand] != null)
            {
                lots[tilePositionExpand].RemoveTilePosition(tilePositionExpand);
            }

            activeLot.AddTilePosition(tilePositionExpand);
            lots[tilePositionExpand] = activeLot;
        }
        
        foreach (Vector3Int tilePositionRelease in selectedReleaseTilePositions)
        {
            activeLot.RemoveTilePosition(tilePositionRelease);
            lots[tilePositionRelease] = null;

            // The unassigned event fires for the released cell that leaves the lot with no cells,
            // and for any cell released after that. For example, in a two-cell lot with both cells
            // released, only the second cell raises it.
            if (!lots.ContainsValue(activeLot))
            {
                showUnassignedEvent.Raise(tilePositionRelease);
            }
        }

        // A lot that lost every cell keeps its old entrance.
        if (lots.ContainsValue(activeLot))
        {
            activeLot.SetEntrance(selectedDoorPosition, doorDirection);
        }

        selectedExpandTilePositions.Clear();
        selectedReleaseTilePositions.Clear();
        clickerState = ClickerState.Select;
        DrawBorderSelection();
    }

    private void HighlightExpandableTiles()
    {
        previewMap.ClearAllTiles();

        foreach (Vector3Int tilePosition in selectedExpandTilePositions)
        {
            previewMap.SetTile(tilePosition, selectExpandTile);
        }

        foreach (Vector3Int tilePosition in selectedReleaseTilePositions)
        {
            previewMap.SetTile(tilePosition, selectReleaseTile);
        }

        // Candidates are the orthogonal neighbours of the lot's tiles plus the queued expansions,
        // so the frontier grows with each pick. A neighbour is offered only if it is registered,
        // not already included, and either unassigned or owned by a lot that can be released.
        List<Vector3Int> tempCurrentTilePositions = new List<Vector3Int>(activeLot.GetTilePositions());
        tempCurrentTilePositions.AddRange(selectedExpandTilePositions);
        foreach (Vector3Int currentTilePosition in tempCurrentTilePositions)
        {
            foreach (Vector3Int neighbourPosition in neighbourPositions)
            {
                Vector3Int position = currentTilePosition - neighbourPosition;
                if (lots.ContainsKey(position) && !tempCurrentTilePositions.Contains(position))
                {
                    if (lots[position] == null || lots[position].CanBeReleased())
                    {
                        previewMap.SetTile(position, expandTile);
                    }
                }
            }
        }
    }

    private void HighlightReleasableTiles()
    {
        previewMap.ClearAllTiles();

        foreach (Vector3Int tilePosition in selectedExpandTilePositions)
        {
            previewMap.SetTile(tilePosition, selectExpandTile);
        }

        // Every tile of the active lot is drawn as a release candidate, and the queued ones get
        // the selected look.
        foreach (Vector3Int tilePosition in activeLot.GetTilePositions())
        {
            if (selectedReleaseTilePositions.Contains(tilePosition))
            {
                previewMap.SetTile(tilePosition, selectReleaseTile);
            }
            else
            {
                previewMap.SetTile(tilePosition, releaseTile);
            }
        }
    }
    
    private void HighlightDoorTiles()
    {
        previewMap.ClearAllTiles();

        // Door candidates are the tiles the lot would have after the queued changes, limited to
        // those that touch floor on at least one side. The candidate tile itself is marked, not
        // the floor next to it.
        List<Vector3Int> tempCurrentTilePositions = new List<Vector3Int>(activeLot.GetTilePositions());
        tempCurrentTilePositions.AddRange(selectedExpandTilePositions);
        foreach (Vector3Int tilePosition in selectedReleaseTilePositions)
        {
            tempCurrentTilePositions.Remove(tilePosition);
        }

        foreach (Vector3Int tilePosition in tempCurrentTilePositions)
        {
            foreach (Vector3Int neighbourPosition in neighbourPositions)
            {
                Vector3Int position = tilePosition - neighbourPosition;

                if ((indoorMap != null && indoorMap.GetTile(position)) ||
                    (outdoorMap != null && outdoorMap.GetTile(position)))
                {
                    previewMap.SetTile(tilePosition, selectExpandTile);
                }
            }
        }
    }

    private void DrawDoor()
    {
        previewDoorMap.ClearAllTiles();

        // doorTiles needs four entries: index 0 for down (and for a zero direction), 1 for left, 2
        // for right and 3 for up.
        TileBase tile = doorTiles[0];
        if (doorDirection.x < 0)
        {
            tile = doorTiles[1];
        }

        if (doorDirection.x > 0)
        {
            tile = doorTiles[2];
        }

        if (doorDirection.y > 0)
        {
            tile = doorTiles[3];
        }
        
        previewDoorMap.SetTile(selectedDoorPosition, tile);
    }

    /// <summary>
    /// The price is each queued cell times its per-tile price, plus the base renovation cost of
    /// each queued cell's current owner, plus the base renovation cost of every active-lot tile
    /// when the lot has a LotManager. For example, two expansions from unassigned cells plus one
    /// release, with default prices and no LotManager, give 2×2000 + 1000 = 5000. Each call also
    /// raises buildingPriceChanged.
    /// </summary>
    private float CalculateConstructionPrice()
    {
        float totalPrice = 0f;

        totalPrice += selectedExpandTilePositions.Count * expandingLotPrice;
        totalPrice += selectedReleaseTilePositions.Count * releasingLotPrice;

        foreach (Vector3Int selectedExpandTilePosition in selectedExpandTilePositions)
        {
            if (lots[selectedExpandTilePosition] != null &&
                lots[selectedExpandTilePosition].TryGetComponent(out LotManager lotManager))
            {
                totalPrice += lotManager.GetBaseRenovationCosts();
            }
        }

        foreach (Vector3Int selectedReleaseTilePosition in selectedReleaseTilePositions)
        {
            if (lots[selectedReleaseTilePosition] != null &&
                lots[selectedReleaseTilePosition].TryGetComponent(out LotManager lotManager))
            {
                totalPrice += lotManager.GetBaseRenovationCosts();
            }
        }

        if (activeLot.GetComponent<LotManager>() != null)
        {
            foreach (Vector3Int lotTile in activeLot.GetTilePositions())
            {
                totalPrice += lots[lotTile].GetComponent<LotManager>().GetBaseRenovationCosts();
            }
        }

        buildingPriceChanged.Raise(totalPrice);

        return totalPrice;
    }

    /// <summary>
    /// Flood-fills from an arbitrary remaining tile of the lot as it would be after the changes,
    /// and returns true only if every tile was reached. If every tile is queued for release the set
    /// is empty: the default start key is then inserted as visited, and the result is true.
    /// </summary>
    private bool CheckConnectedTiles()
    {
        Dictionary<Vector3Int, bool> presentTiles = new Dictionary<Vector3Int, bool>();
        foreach (Vector3Int tilePosition in activeLot.GetTilePositions())
        {
            presentTiles[tilePosition] = false;
        }

        foreach (Vector3Int tilePosition in selectedExpandTilePositions)
        {
            presentTiles[tilePosition] = false;
        }

        foreach (Vector3Int tilePositionRelease in selectedReleaseTilePositions)
        {
            presentTiles.Remove(tilePositionRelease);
        }

        Dictionary<Vector3Int, bool>.Enumerator enumerator = presentTiles.GetEnumerator();
        enumerator.MoveNext();
        KeyValuePair<Vector3Int, bool> startKeyValue = enumerator.Current;
        ConnectedTile(startKeyValue.Key, presentTiles);

        foreach (bool visited in presentTiles.Values)
        {
            if (!visited)
            {
                return false;
            }
        }

        return true;
    }

    private bool CheckCorrectDoor()
    {
        // A full release needs no entrance, so in that case the door always counts as valid.
        if (releaseFullLot)
            return true;

        List<Vector3Int> tempCurrentTilePositions = new List<Vector3Int>(activeLot.GetTilePositions());
        tempCurrentTilePositions.AddRange(selectedExpandTilePositions);
        foreach (Vector3Int tilePositionRelease in selectedReleaseTilePositions)
        {
            tempCurrentTilePositions.Remove(tilePositionRelease);
        }

        // The door must lie on a tile that remains after the changes, and the cell one step in
        // doorDirection must hold floor, with indoor floor preferred when it exists.
        if (!tempCurrentTilePositions.Contains(selectedDoorPosition))
        {
            return false;
        }

        Tilemap mapToCheck = outdoorMap;
        if (indoorMap != null)
        {
            mapToCheck = indoorMap;
        }

        // doorDirection components are ±0.5 or 0, and rounding away from zero turns them into a
        // unit step. For example, (0.5, 0, 0) ceils to (1, 0, 0), and (0, -0.5, 0) floors to (0,
        // -1, 0).
        Vector3Int checkDirection = Vector3Int.CeilToInt(doorDirection);
        if (doorDirection.x < 0 || doorDirection.y < 0)
        {
            checkDirection = Vector3Int.FloorToInt(doorDirection);
        }

        Vector3Int positionToCheck = selectedDoorPosition + checkDirection;
        if (!mapToCheck.GetTile(positionToCheck))
        {
            return false;
        }

        return true;
    }

    private void CheckFullRelease()
    {
        int amountTiles = activeLot.GetTilePositionsCount();
        // This counts the net tiles released. For example, a 3-tile lot with 3 queued releases is
        // a full release, but adding one queued expansion makes the count 2 ≠ 3.
        int amountReleased = selectedReleaseTilePositions.Count - selectedExpandTilePositions.Count;
        if (amountReleased == amountTiles)
        {
            releaseFullLot = true;
            return;
        }

        releaseFullLot = false;
    }

    private void SetDoorRotation(bool skipCurrentRotation = false)
    {
        Tilemap mapToCheck = outdoorMap;
        if (indoorMap != null)
        {
            mapToCheck = indoorMap;
        }

        // Rotating starts after the current direction, so each side bordering the floor comes in turn
        int start = skipCurrentRotation ? Array.FindIndex(neighbourPositions, n => (Vector3)n / 2 == doorDirection) + 1 : 0;
        // Walks all four sides from start, wrapping with the modulo, and takes the first side
        // whose neighbour cell holds floor, stored as half the step. If FindIndex finds no match
        // it returns -1, so the walk starts at up. If no side borders floor, doorDirection is left
        // unchanged.
        for (var i = start; i < start + neighbourPositions.Length; i++)
        {
            Vector3Int neighbourPosition = neighbourPositions[i % neighbourPositions.Length];
            Vector3 direction = (Vector3)neighbourPosition / 2;
            if (skipCurrentRotation && direction == doorDirection)
            {
                continue;
            }

            Vector3Int positionToCheck = selectedDoorPosition + neighbourPosition;
            if (mapToCheck.GetTile(positionToCheck))
            {
                doorDirection = (Vector3)neighbourPosition / 2;
                return;
            }
        }
    }

    /// <summary>
    /// Recursive depth-first marking, so the recursion can go as deep as the number of tiles in the
    /// set.
    /// </summary>
    private void ConnectedTile(Vector3Int tilePosition, Dictionary<Vector3Int, bool> tiles)
    {
        tiles[tilePosition] = true;

        foreach (Vector3Int neighbourPosition in neighbourPositions)
        {
            Vector3Int position = tilePosition - neighbourPosition;
            if (tiles.ContainsKey(position) && !tiles[position])
            {
                ConnectedTile(position, tiles);
            }
        }
    }

    private enum ClickerState
    {
        Select,
        Build,
        Expand,
        Release,
        Door
    }
}
