/*
 * Sets simulation speed from a row of UI buttons and from public pause, slow-down and resume
 * calls. Each button's position among the container's children maps to a seconds-per-day value:
 * pause, normal, fast, super. Picking one stores it in secondsPerDay, sets Time.timeScale to its
 * reciprocal and marks that button selected. Button order must match the speed list, because a
 * speed missing from the list gives IndexOf -1 and the button lookup throws.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System.Collections.Generic;
using Event = UnityEngine.Event;

public class TimeControl : MonoBehaviour
{
    [SerializeField] private FloatVariable secondsPerDay;
    
    [SerializeField] private float normalSpeed = 1f;
    [SerializeField] private float fastSpeed = 0.5f;
    [SerializeField] private float superSpeed = 0.25f;

    /// <summary>
    /// Pausing uses infinite seconds per day, so the time scale becomes 1/∞ = 0.
    /// </summary>
    private float pauseSpeed = float.PositiveInfinity;
    
    private VisualElement container;
    private const string Selected = "selected";
    private List<VisualElement> timeControlButtons;

    private List<float> speedSettings;

    private float prevSpeed;

    private void Awake()
    {
        UIDocument doc = GetComponentInParent<UIDocument>();
        container = doc.rootVisualElement.Q<VisualElement>("timeControlContainer");

        // For example, 0.5 seconds per day gives a time scale of 2.
        Time.timeScale = 1 / secondsPerDay.Value;
        prevSpeed = secondsPerDay.Value;
        
        timeControlButtons = new List<VisualElement>(container.Children());
        speedSettings = new List<float>
        {
            pauseSpeed,
            normalSpeed,
            fastSpeed,
            superSpeed
        };
        
        ResetButtons();
        int i = 0;
        foreach (VisualElement button in timeControlButtons)
        {
            button.RegisterCallback<ClickEvent, float>(SetSimulationSpeed, speedSettings[i]);
            if (speedSettings[i].Equals(secondsPerDay.Value))
            {
                button.AddToClassList(Selected);
            }
            i++;
        }
        
        Debug.Log("Speed setting: " + secondsPerDay.Value);
    }

    private void OnDisable()
    {
    }

    public void PauseGame()
    {
        SetSimulationSpeed(null, pauseSpeed);
    }

    public void SlowDownGame()
    {
        SetSimulationSpeed(null, normalSpeed);
    }

    public void ResumeGame()
    {
        // If the speed before the last change was pause, resume falls back to normal speed.
        if (prevSpeed == pauseSpeed)
        {
            prevSpeed = normalSpeed;
        }
        SetSimulationSpeed(null, prevSpeed);
    }

    private void SetSimulationSpeed(ClickEvent evt, float speed)
    {
        // prevSpeed remembers the speed being left, so ResumeGame and a second click on pause can
        // return to it.
        if (speed != secondsPerDay.Value)
        {
            prevSpeed = secondsPerDay.Value;
        }
        
        // Clicking the pause button while already paused acts as resume. PauseGame passes no
        // event, so it always pauses.
        if (evt != null && secondsPerDay.Value == pauseSpeed && speed == pauseSpeed)
        {
            speed = prevSpeed;
        }
        
        ResetButtons();
        secondsPerDay.Value = speed;
        
        Time.timeScale = 1 / speed;
        timeControlButtons[speedSettings.IndexOf(speed)].AddToClassList(Selected);
    }
    
    private void ResetButtons()
    {
        foreach (VisualElement button in timeControlButtons)
        {
            button.RemoveFromClassList(Selected);
        }
    }
}
