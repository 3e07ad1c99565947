/*
 * Marks the goal reached once no lot in the list has a disaster. Each lot's DisasterChanged event
 * re-runs the base ValueChanged check, which recounts the affected lots, stores the count for
 * GetStatus and raises the progress event with the goal's index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This goal is completed when there are no disaster build anymore.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Goals/DisasterBuildingsGoalData")]
public class DisasterBuildingsGoalData : GoalData
{
    [SerializeField] private LotInformationList lotInformationList;
    private int disasterBuildings;

    public override string GetStatus()
    {
        return $"Burning buildings: {disasterBuildings}";
    }

    public override void Initialize(int index)
    {
        reachedEvent = new UnityEvent<int, bool,int>();
        
        foreach (var lotInformation in lotInformationList.GetEntries())
        {
            lotInformation.DisasterChanged.AddListener(ValueChanged);
        }

        // Lots added after Initialize are subscribed too, so their disasters also trigger a
        // re-check.
        lotInformationList.ElementAdded.AddListener(lotInformation =>
        {
            lotInformation.DisasterChanged.AddListener(ValueChanged);
        });
        this.index = index;
    }

    protected override (bool, int) ReachedGoal()
    {
        disasterBuildings = lotInformationList.GetEntries().Count(lotInformation => lotInformation.HasDisaster);
        // With 2 of 8 lots burning, progress is 100 - 25 = 75.
        return (disasterBuildings < 1, 100-(int)((float)disasterBuildings/lotInformationList.Count()*100));
    }
}
