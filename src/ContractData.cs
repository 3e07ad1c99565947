using UnityEngine.Events;

/// <summary>
/// The contract of one lot: its shop, rent, commission and months left, with the renewal settings.
/// Setting the shop, the months left, auto-renew or can-be-renewed raises that property's event
/// on every assignment, even if the value is the same.
/// </summary>
public class ContractData
{
    private ShopData shopData;
    private int contractLength;
    private bool autoRenew;
    private bool canBeRenewed;

    /// <summary>
    /// The shop holding the contract, or null when the lot has none. Raises ContractChanged.
    /// </summary>
    public ShopData ShopData
    {
        get => shopData;
        set
        {
            shopData = value;
            ContractChanged.Invoke();
        }
    }

    /// <summary>
    /// The rent the shop pays each month.
    /// </summary>
    public float Rent { get; set; }

    /// <summary>
    /// The share of each sale the mall receives.
    /// </summary>
    public float Commission { get; set; }

    /// <summary>
    /// The months left on the contract. Raises ContractLengthChanged.
    /// </summary>
    public int ContractLength
    {
        get => contractLength;
        set
        {
            contractLength = value;
            ContractLengthChanged.Invoke();
        }
    }

    /// <summary>
    /// Whether the contract renews itself for 12 months when it runs out. Raises AutoRenewChanged.
    /// </summary>
    public bool AutoRenew
    {
        get => autoRenew;
        set
        {
            autoRenew = value;
            AutoRenewChanged.Invoke();
        }
    }

    /// <summary>
    /// Whether the contract can be renewed now. Raises CanBeRenewedChanged.
    /// </summary>
    public bool CanBeRenewed
    {
        get => canBeRenewed;
        set
        {
            canBeRenewed = value;
            CanBeRenewedChanged.Invoke();
        }
    }

    /// <summary>
    /// Why the contract cannot be renewed, or empty when it can.
    /// </summary>
    public string NoRenewHint { get; set; }

    /// <summary>
    /// Raised whenever ShopData is set.
    /// </summary>
    public UnityEvent ContractChanged { get; }

    /// <summary>
    /// Raised whenever ContractLength is set.
    /// </summary>
    public UnityEvent ContractLengthChanged { get; }

    /// <summary>
    /// Raised whenever AutoRenew is set.
    /// </summary>
    public UnityEvent AutoRenewChanged { get; }

    /// <summary>
    /// Raised whenever CanBeRenewed is set.
    /// </summary>
    public UnityEvent CanBeRenewedChanged { get; }

    /// <summary>
    /// Creates an empty contract with all its events.
    /// </summary>
    public ContractData()
    {
        ContractChanged = new UnityEvent();
        ContractLengthChanged = new UnityEvent();
        AutoRenewChanged = new UnityEvent();
        CanBeRenewedChanged = new UnityEvent();
    }

    /// <summary>
    /// Ends the contract as an expired one ends: no shop, no rent, no commission and no months
    /// left.
    /// </summary>
    public void TerminateContract()
    {
        ShopData = null;
        Commission = 0f;
        Rent = 0f;
        ContractLength = 0;
    }
}
