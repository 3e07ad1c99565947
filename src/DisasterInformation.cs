using UnityEngine.Events;

/// <summary>
/// A disaster that struck a lot, together with the event that fixes it.
/// </summary>
public class DisasterInformation
{
    /// <summary>
    /// What the disaster is and what fixing it costs.
    /// </summary>
    public DisasterData DisasterData { get; }

    /// <summary>
    /// Invoking it runs the fix action given at construction.
    /// </summary>
    public UnityEvent FixEvent { get; }

    /// <summary>
    /// Creates the disaster information with the fix action listening on FixEvent.
    /// </summary>
    public DisasterInformation(DisasterData disasterData, UnityAction fixAction)
    {
        DisasterData = disasterData;
        FixEvent = new UnityEvent();
        FixEvent.AddListener(fixAction);
    }
}
