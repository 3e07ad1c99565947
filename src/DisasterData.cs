/*
 * Asset holding a disaster's icon, its multi-line description and its float cost.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Disaster Data")]
public class DisasterData : ScriptableObject
{
    public Sprite Icon;
    [TextArea] public string Description;
    public float Costs;
}
