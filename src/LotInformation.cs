/*
 * Holds one lot's running figures, contract and state, and announces every change through
 * ValueChanged so views can refresh. The LotState setter also raises DisasterChanged whenever a
 * disaster starts or ends. SellsProduct combines the contract's shop with the lot state to decide
 * whether shoppers can buy a product here.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Must be built through its constructor, which creates both events, because every setter invokes
/// ValueChanged without a null check.
/// </summary>
public class LotInformation
{
    private float upkeep;
    private int maintenanceLevel;
    private float renovationCosts;

    public ContractData ContractData;
    private LotState lotState;

    public float Upkeep
    {
        get => upkeep;
        set
        {
            upkeep = value;
            ValueChanged.Invoke();
        }
    }

    public int MaintenanceLevel
    {
        get => maintenanceLevel;
        // Fires ValueChanged on every assignment, even if the value is the same.
        set
        {
            // Keeps the level in 0 to 100, so 130 becomes 100 and -5 becomes 0.
            maintenanceLevel = Mathf.Clamp(value, 0, 100);
            ValueChanged.Invoke();
        }
    }

    public float RenovationCosts
    {
        get => renovationCosts;
        set
        {
            renovationCosts = value;
            ValueChanged.Invoke();
        }
    }

    /// <summary>
    /// The tile position offset by the facing direction, so tile (3,4,0) facing (0,-1,0) gives
    /// (3,3,0).
    /// </summary>
    public Vector3 Entrance => (Vector3)EntranceTilePosition + EntranceDirection;

    public Vector3Int EntranceTilePosition { get; set; }

    public Vector3 EntranceDirection { get; set; }

    public LotState LotState
    {
        get => lotState;
        set
        {
            // The old state is read before overwriting so that leaving a disaster, not just
            // entering one, raises DisasterChanged.
            var hadDisaster = lotState == LotState.Disaster;
            lotState = value;
            // ValueChanged always runs before DisasterChanged, and setting Disaster twice raises
            // DisasterChanged both times.
            ValueChanged.Invoke();
            if (lotState == LotState.Disaster || hadDisaster)
            {
                DisasterChanged.Invoke();
            }
        }
    }

    public bool InRenovation => lotState == LotState.Renovating;

    public bool HasDisaster => lotState == LotState.Disaster;

    public UnityEvent ValueChanged { get; }

    public UnityEvent DisasterChanged { get; }

    public UnityAction LotSelected { get; set; }

    public LotInformation()
    {
        ValueChanged = new UnityEvent();
        DisasterChanged = new UnityEvent();
    }

    public bool SellsProduct(ProductData productData)
    {
        // A lot without a shop, or one that is renovating, in disaster or otherwise not Contract,
        // sells nothing.
        if (!ContractData.ShopData || lotState != LotState.Contract)
        {
            return false;
        }

        return ContractData.ShopData.products.Contains(productData);
    }
}
