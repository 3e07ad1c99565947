using UnityEngine;

/// <summary>
///     A ScriptableObject Container for storing an integer value.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Int Variable")]
public class IntVariable : BaseVariable<int>
{
}
