/*
 * Lets the player buy, place and erase priced tiles on a street, deco and environment tilemap with
 * the mouse, and shows a live preview on a separate preview tilemap. Start binds input callbacks:
 * one records the pointer position, and another routes the press phases of the primary click.
 * Update turns the pointer into a grid cell each frame and redraws the preview only when that cell
 * changes. A selection is set from outside through ObjectSelected or Erase and cleared by Cancel.
 * Line drags store a rectangle in bounds, which the preview and the final placement both read.
 * Each purchase or refund changes mallMoney, records a transaction and spawns a price tag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.Tilemaps;

public class BuildCreator : MonoBehaviour
{
    /// <summary>
    /// Used for screen-to-world conversion and as the parent where PlayerInput is looked up in
    /// Start.
    /// </summary>
    [SerializeField] private Camera cameraObj;
    /// <summary>
    /// Holds only temporary preview tiles and is cleared often, so nothing on it is permanent.
    /// </summary>
    [SerializeField] private Tilemap previewMap;
    [SerializeField] private Tilemap environmentMap;
    [SerializeField] private Tilemap decoMap;
    [SerializeField] private Tilemap streetMap;
    [SerializeField] private GameEvent updateNavmesh;
    [SerializeField] private FloatEvent showPricePreview;
    [SerializeField] private GameEvent hidePricePreview;
    [SerializeField] private FloatVariable mallMoney;
    [SerializeField] private TransactionData transactionList;
    [SerializeField] private GameObject priceTagPrefab;

    private PlayerInput playerInput;
    private OutsideObjectBase selectedObj;
    private TileBase tileBase;
    private Vector2 mousePos;
    /// <summary>
    /// currentGridPosition is the cell under the pointer, and lastGridPosition is the cell before
    /// it; UpdatePreview uses lastGridPosition to remove the old preview tile.
    /// </summary>
    private Vector3Int currentGridPosition;
    private Vector3Int lastGridPosition;
    /// <summary>
    /// Anchor cell of a line drag, recorded when the press starts.
    /// </summary>
    private Vector3Int holdStartPosition;
    private bool holdActive;
    /// <summary>
    /// Inclusive rectangle filled by LineRenderer; HandleDrawRelease counts its cells and
    /// DrawBounds fills them, both including xMax and yMax.
    /// </summary>
    private BoundsInt bounds;
    /// <summary>
    /// Target map for placement, reassigned by category on every primary click before DrawItem or
    /// HandleDrawRelease uses it.
    /// </summary>
    private Tilemap finalMap;
    /// <summary>
    /// The order matters: Erase and PreviewErase check street, then deco, then environment, and
    /// stop at the first map with a tile in the cell.
    /// </summary>
    private List<Tilemap> tilemaps;
    private int buildContainerWidth;
    private int buildContainerHeight;
    /// <summary>
    /// Remembers the tile that was tinted red for erasing, so its colour can be reset to white
    /// later.
    /// </summary>
    private Tilemap lastPreviewDeleteMap;
    private Vector3Int lastPreviewDeletePosition;

    private void Start()
    {
        playerInput = cameraObj.GetComponentInChildren<PlayerInput>();

        // bind mouse movement
        playerInput.actions["MousePosition"].performed += OnMouseMove;

        // bind primary click actions
        playerInput.actions["PrimaryClick"].performed += OnPrimaryClick;
        // One handler serves the started, performed and canceled phases and branches on ctx.phase:
        // started begins a line drag, while performed or canceled finishes an action.
        playerInput.actions["PrimaryClick"].started += OnPrimaryClick;
        playerInput.actions["PrimaryClick"].canceled += OnPrimaryClick;
        
        // bind secondary click actions
        playerInput.actions["Cancel"].performed += Cancel;

        // Default until the first click picks a map by category.
        finalMap = environmentMap; // initially draw environment
        tilemaps = new List<Tilemap> { streetMap, decoMap, environmentMap };
    }

    /// <summary>
    /// Removes every handler added in Start, so input actions stop calling this component once it
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        playerInput.actions["MousePosition"].performed -= OnMouseMove;
        playerInput.actions["PrimaryClick"].performed -= OnPrimaryClick;
        playerInput.actions["PrimaryClick"].started -= OnPrimaryClick;
        playerInput.actions["PrimaryClick"].canceled -= OnPrimaryClick;
        playerInput.actions["Cancel"].performed -= Cancel;
    }

    private void Update()
    {
        // Without a selection, no preview work happens.
        if (selectedObj != null)
        {
            // if the mouse hovers over UI return
            if (MouseHoverUI())
            {
                // also disable the building preview
                previewMap.color = new Color(1f, 0f, 0f, 0.5f);
                // PreviewErase tints the tile under the cursor and raises a refund preview, and
                // hidePricePreview then hides that preview again.
                PreviewErase();
                previewMap.ClearAllTiles();
                hidePricePreview.Raise();
                return;
            }
            
            // Restores full preview opacity once the pointer is off the settings panel.
            previewMap.color = Color.white;
            
            // if the mouse is not over UI check if there was a change in the grid position
            Vector3 worldPos = cameraObj.ScreenToWorldPoint(mousePos);
            Vector3Int cellPos = previewMap.WorldToCell(worldPos);
            // Preview work runs only on a cell change, so while the pointer stays in one cell the
            // preview map is left as it is.
            if (cellPos != currentGridPosition)
            {
                lastGridPosition = currentGridPosition;
                currentGridPosition = cellPos;

                
                // During a Line hold, the whole line from holdStartPosition is redrawn instead of
                // a single tile.
                if (holdActive && selectedObj.PlaceType == PlaceType.Line)
                {
                    // render preview line when hold is active
                    LineRenderer();
                }
                
                else
                {
                    // render single grid preview
                    UpdatePreview();
                }
            }
        }
    }

    private void OnMouseMove(InputAction.CallbackContext ctx)
    {
        mousePos = ctx.ReadValue<Vector2>();
    }

    private void OnPrimaryClick(InputAction.CallbackContext ctx)
    {
        // if an item has been selected
        if (selectedObj != null)
        {
            // if the mouse hovers over UI return
            if (MouseHoverUI())
            {
                return;
            }

            // Categories other than these three leave finalMap at its previous value.
            switch (selectedObj.Category)
            {
                case Category.Environment:
                    finalMap = environmentMap;
                    break;

                case Category.Deco:
                    finalMap = decoMap;
                    break;

                case Category.Street:
                    finalMap = streetMap;
                    break;
            }

            // hold down the mouse button
            if (ctx.phase == InputActionPhase.Started)
            {
                if (selectedObj.PlaceType == PlaceType.Line)
                {
                    holdActive = true;
                    holdStartPosition = currentGridPosition;
                    LineRenderer();
                }
            }
            
            // use "tap" or "slow tap" interaction
            else if (ctx.interaction is SlowTapInteraction || ctx.interaction is TapInteraction)
            {
                // Single and Erase items act on either performed or canceled, but a line is
                // committed only on performed.
                if (ctx.phase == InputActionPhase.Performed || ctx.phase == InputActionPhase.Canceled)
                {
                    if (selectedObj.PlaceType == PlaceType.Single)
                    {
                        DrawItem();
                    }

                    else if (selectedObj.PlaceType == PlaceType.Erase)
                    {
                        Erase();
                    }

                    else if (ctx.phase == InputActionPhase.Performed)
                    {
                        HandleDrawRelease(finalMap);
                        PreviewErase();
                    }

                    // Every finished interaction ends the hold, asks for a navmesh rebuild and
                    // hides the price preview.
                    holdActive = false;
                    updateNavmesh.Raise();
                    hidePricePreview.Raise();
                }
            }
        }
    }

    /// <summary>
    /// The context argument is not read, which lets BuildHandler call this with a default context.
    /// Clearing the selection also stops Update from drawing previews.
    /// </summary>
    public void Cancel(InputAction.CallbackContext ctx)
    {
        selectedObj = null;
        previewMap.ClearAllTiles();
        if (lastPreviewDeleteMap != null)
        {
            lastPreviewDeleteMap.SetColor(lastPreviewDeletePosition, Color.white);
        }
        hidePricePreview.Raise();
    }

    public void ObjectSelected(OutsideObjectBase obj)
    {
        selectedObj = obj;
    }
    /// <summary>
    /// Stores the eraser the same way as ObjectSelected; erasing comes from the object's PlaceType
    /// being Erase.
    /// </summary>
    public void Erase(OutsideObjectBase obj)
    {
        selectedObj = obj;
    }

    /// <summary>
    /// Returns true only when a UI raycast hits an object named "PanelSettings"; hovering any other
    /// UI counts as not over UI. The raycast runs only if the pointer is over some UI at all.
    /// </summary>
    private bool MouseHoverUI()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            List<RaycastResult> result = new List<RaycastResult>();
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = mousePos;
            EventSystem.current.RaycastAll(pointerEventData, result);
            foreach (var hit in result)
            {
                if (hit.gameObject.name.Equals("PanelSettings"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the single preview tile from the previous cell to the current one, and resets any red
    /// erase tint first.
    /// </summary>
    private void UpdatePreview()
    {
        // remove the tile from the old grid position
        previewMap.SetTile(lastGridPosition, null);
        if (lastPreviewDeleteMap != null)
        {
            lastPreviewDeleteMap.SetColor(lastPreviewDeletePosition, Color.white);
        }
        
        hidePricePreview.Raise();

        // set tile on the new grid position
        previewMap.SetTile(currentGridPosition, selectedObj.TileBase);

        // Erasers preview a positive refund through PreviewErase; everything else previews its
        // price as a negative cost.
        if (selectedObj.PlaceType == PlaceType.Erase)
        {
            PreviewErase();
        }
        else
        {
            showPricePreview.Raise(selectedObj.TileBase.Price * -1);
        }
    }

    // set tiles on the specific tilemap based on the stored bounds
    private void HandleDrawRelease(Tilemap map)
    {
        if (selectedObj != null)
        {
            // calculate number of tiles to be drawn based on the bounds
            var numberOfTiles = 0;
            // Counts (xMax-xMin+1)*(yMax-yMin+1) cells; for example, x 2..5 on one row gives 4.
            for (int x = bounds.xMin; x <= bounds.xMax; x++)
            {
                for (int y = bounds.yMin; y <= bounds.yMax; y++)
                {
                    numberOfTiles++;
                }
            }

            // remove all tiles from the preview before drawing
            previewMap.ClearAllTiles();

            // if player can't afford, return
            if (mallMoney.Value < (selectedObj.TileBase.Price * numberOfTiles))
            {
                return;
            }
        
            DrawBounds(map);

            // Money is taken only after the tiles are drawn, and it is logged as a negative
            // construction transaction.
            mallMoney.Value -= (selectedObj.TileBase.Price * numberOfTiles);
            transactionList.AddTransaction(TransactionType.Construction, selectedObj.TileBase.Price * numberOfTiles * -1);
            PriceTagAnimation(selectedObj.TileBase.Price * numberOfTiles * -1);
        }
    }

    // Render two lines from the position when clicking to the current position of the cursor
    private void LineRenderer()
    {
        // remove all tiles from the preview before drawing
        previewMap.ClearAllTiles();

        // The axis with the larger difference wins, and a tie goes to horizontal. For a start of
        // (0,0) and a cursor at (3,1), xdiff 3 ≥ ydiff 1, so bounds become x 0..3 on row 0. The
        // cursor's other coordinate is ignored, which keeps the line on the anchor's row or
        // column.
        var xdiff = Mathf.Abs(currentGridPosition.x - holdStartPosition.x);
        var ydiff = Mathf.Abs(currentGridPosition.y - holdStartPosition.y);

        if (xdiff >= ydiff)
        {
            bounds.xMin = currentGridPosition.x < holdStartPosition.x ? currentGridPosition.x : holdStartPosition.x; 
            bounds.xMax = currentGridPosition.x > holdStartPosition.x ? currentGridPosition.x : holdStartPosition.x; 
            bounds.yMin = holdStartPosition.y;
            bounds.yMax = holdStartPosition.y;
            // Adds 1 because both endpoints count: the example above previews 4 tiles at -4 ×
            // price.
            xdiff += 1;
            showPricePreview.Raise(selectedObj.TileBase.Price * xdiff * -1);
        }
        else
        {
            bounds.xMin = holdStartPosition.x; 
            bounds.xMax = holdStartPosition.x; 
            bounds.yMin = currentGridPosition.y < holdStartPosition.y ? currentGridPosition.y : holdStartPosition.y; 
            bounds.yMax = currentGridPosition.y > holdStartPosition.y ? currentGridPosition.y : holdStartPosition.y; 
            ydiff += 1;
            showPricePreview.Raise(selectedObj.TileBase.Price * ydiff * -1);
        }

        // Only the preview map is drawn here; the real tiles are placed by HandleDrawRelease on
        // release.
        DrawBounds(previewMap);
    }

    // set tiles on the specific tilemap based on the stored bounds
    private void DrawBounds(Tilemap map)
    {
        for (int x = bounds.xMin; x <= bounds.xMax; x++)
        {
            for (int y = bounds.yMin; y <= bounds.yMax; y++)
            {
                map.SetTile(new Vector3Int(x, y), selectedObj.TileBase);
            }
        }
    }
    
    /// <summary>
    /// Places one tile on finalMap in the current cell only if mallMoney covers its price, then
    /// deducts and logs the cost.
    /// </summary>
    private void DrawItem()
    {
        // if player can't afford, return
        if (mallMoney.Value < selectedObj.TileBase.Price)
        {
            return;
        }

        finalMap.SetTile(currentGridPosition, selectedObj.TileBase);
        
        mallMoney.Value -= selectedObj.TileBase.Price;
        transactionList.AddTransaction(TransactionType.Construction, selectedObj.TileBase.Price * -1);
        PriceTagAnimation(selectedObj.TileBase.Price * -1);
    }

    /// <summary>
    /// Any is used only to stop after the first map with a tile in the cell; its result is
    /// discarded. The removed tile is cast to PricedTile for the refund, and a tile of another type
    /// would throw an InvalidCastException.
    /// </summary>
    private void Erase()
    {
        tilemaps.Any(map =>
        {
            if (map.HasTile(currentGridPosition))
            {
                var tileBase = map.GetTile(currentGridPosition);
                map.SetTile(currentGridPosition, null);
                mallMoney.Value += ((PricedTile)tileBase).Price;
                transactionList.AddTransaction(TransactionType.Construction, ((PricedTile)tileBase).Price);
                PriceTagAnimation(((PricedTile)tileBase).Price);
                return true;
            }
            return false;
        });
    }
    
    /// <summary>
    /// Uses the same first-match search as Erase, but only tints the found tile, shows its positive
    /// refund and remembers the tile for a later reset.
    /// </summary>
    private void PreviewErase()
    {
        tilemaps.Any(map =>
        {
            if (map.HasTile(currentGridPosition))
            {
                var tileBase = map.GetTile(currentGridPosition);
                showPricePreview.Raise(((PricedTile)tileBase).Price);

                map.SetColor(currentGridPosition, new Color(255,0,0, 0.8f));
                lastPreviewDeleteMap = map;
                lastPreviewDeletePosition = currentGridPosition;
                return true;
            }
            return false;
        });
    }
    
    /// <summary>
    /// Spawns a price tag at the screen position of the current cell; the Vector3Int cell
    /// coordinates are converted implicitly to a world point.
    /// </summary>
    private void PriceTagAnimation(float price)
    {
        var pricePopup = Instantiate(priceTagPrefab, cameraObj.WorldToScreenPoint(currentGridPosition), Quaternion.identity);
        pricePopup.GetComponent<PriceTag>().ShowPriceTag(price);
    }
}
