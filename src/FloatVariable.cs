using UnityEngine;

/// <summary>
///     A ScriptableObject Container for storing a float value.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Float Variable")]
public class FloatVariable : BaseVariable<float>
{
}
