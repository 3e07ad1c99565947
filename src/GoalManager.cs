/*
 * Builds one panel row per configured goal and keeps its status label and progress bar current.
 * Goals are indexed by their list position, and that index is how reached events find the matching
 * row, so both lists must stay in the same order. A goal reaching its target starts an
 * end-of-frame check that raises successEvent once all goals report Achieved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class GoalManager : MonoBehaviour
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
            // Gives the goal its position, which comes back as the index argument of
            // StatusChanged.
            goal.Initialize(i);
            goal.ReachedEvent().AddListener(StatusChanged);
            goalTemplateContainers.Add(templateContainer);
            goalsContainer.Add(templateContainer);
            // Runs after the row is added, since an immediate StatusChanged call indexes
            // goalTemplateContainers.
            goal.FirstUpdate();
            i++;
        }
    }

    private void StatusChanged(int index, bool reached, int percentage)
    {
        var templateContainer = goalTemplateContainers[index];
        templateContainer.Q<Label>("GoalStatus").text = goals[index].GetStatus();
        var goalBar = templateContainer.Q<VisualElement>("GoalBar");
        // Clamps the width at 100%, so a reported 120 fills the bar and no more.
        goalBar.style.width = new Length(Mathf.Min(percentage, 100), LengthUnit.Percent);

        if (reached)
        {
            goalBar.style.backgroundColor = finishedColor;
            // A goal that drops back below its target switches to unfinishedColor but starts no
            // check. A check still waiting for this frame's end is replaced, so goals reached in
            // one frame raise success once.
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

    private YieldInstruction waitForFrameEnd = new WaitForEndOfFrame();

    IEnumerator CheckAllGoalsAchieved()
    {
        // Deferred to frame end so that several goals changing in one frame are all seen.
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
