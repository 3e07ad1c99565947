/*
 * Builds one header row per configured goal and keeps its status text and progress bar in sync.
 * Each goal is given its list index, and its reached event calls StatusChanged with that index, so
 * the two lists must stay in the same order. When a goal reports reached, a coroutine waits for
 * the end of the frame and raises successEvent only if every goal is achieved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class GoalHeaderManager : MonoBehaviour
{
    [SerializeField]
    private VisualTreeAsset goalTemplate;
    [SerializeField]
    private List<GoalData> goals;
    [SerializeField]
    private Color unfinishedColor;
    [SerializeField]
    private Color finishedColor;
    [SerializeField]
    private GameEvent successEvent;
    private List<TemplateContainer> goalTemplateContainers;
    private Coroutine allGoalsCheck;

    private void Start()
    {
        var goalsContainer = GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>("GoalsContainer");
        goalTemplateContainers = new List<TemplateContainer>();
        var i = 0;
        foreach (var goal in goals)
        {
            var templateContainer = goalTemplate.Instantiate();
            templateContainer.Q<Label>("GoalDescription").text = goal.description;
            templateContainer.Q<Label>("GoalStatus").text = goal.GetStatus();
            // The index passed here is the one StatusChanged later uses to find this goal's row.
            goal.Initialize(i);
            goal.ReachedEvent().AddListener(StatusChanged);
            goalTemplateContainers.Add(templateContainer);
            goalsContainer.Add(templateContainer);
            // Called only after the row is stored and attached, because it may call StatusChanged,
            // which indexes goalTemplateContainers.
            goal.FirstUpdate();
            i++;
        }
    }

    private void StatusChanged(int index, bool reached, int percentage)
    {
        var templateContainer = goalTemplateContainers[index];
        templateContainer.Q<Label>("GoalStatus").text = goals[index].GetStatus();
        var goalBar = templateContainer.Q<VisualElement>("GoalBar");
        // Caps the bar at full width, so a percentage of 140 still draws 100%.
        goalBar.style.width = new Length(Mathf.Min(percentage, 100), LengthUnit.Percent);

        if (reached)
        {
            goalBar.style.backgroundColor = finishedColor;
            // Checked on every reached report, so achieving the last goal is what raises success.
            // A check still waiting for this frame's end is replaced, so goals reached in one
            // frame raise success once.
            if (allGoalsCheck != null)
            {
                StopCoroutine(allGoalsCheck);
            }
            allGoalsCheck = StartCoroutine(CheckAllGoalsAchieved());
        }
        else
        {
            goalBar.style.backgroundColor = unfinishedColor;
        }
    }

    /// <summary>
    /// Cached so that each check reuses one yield instruction.
    /// </summary>
    private YieldInstruction waitForFrameEnd = new WaitForEndOfFrame();

    IEnumerator CheckAllGoalsAchieved()
    {
        // Waits for the end of the frame so that goals updated later in the same frame are counted
        // before checking.
        yield return waitForFrameEnd;

        var success = true;
        foreach (var goal in goals)
        {
            if (!goal.Achieved)
            {
                success = false;
            }
        }

        if (success)
        {
            successEvent.Raise();
        }
    }
}
