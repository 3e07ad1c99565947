/*
 * Toggles pause from an input action, treating a positive-infinity secondsPerDay as paused, so a
 * finite value raises pauseGameEvent and an infinite one raises resumeGameEvent.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PauseTime : MonoBehaviour
{
    [SerializeField]
    private FloatVariable secondsPerDay;
    [SerializeField]
    private GameEvent pauseGameEvent;
    [SerializeField]
    private GameEvent resumeGameEvent;
    [SerializeField]
    private BoolVariable buildMode;

    public void PauseClicked(InputAction.CallbackContext context)
    {
        if (buildMode.Value)
        {
            return;
        }

        // Only the performed phase acts, so the started and canceled callbacks of the same key
        // press don't toggle pause again.
        if(context.performed == false)
        {
            return;
        }

        if (secondsPerDay.Value < float.PositiveInfinity)
        {
            pauseGameEvent.Raise();
        }
        else
        {
            resumeGameEvent.Raise();
        }
    }
}
