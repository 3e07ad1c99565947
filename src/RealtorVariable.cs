using UnityEngine;

/// <summary>
/// Holds a reference to the currently selected real estate agent.
/// </summary>
[CreateAssetMenuAttribute(menuName = "Variables/Realtor Variable")]
public class RealtorVariable : BaseVariable<RealtorData>
{
    
}
