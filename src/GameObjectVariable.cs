using UnityEngine;

/// <summary>
///     A ScriptableObject Container for storing a single GameObject reference.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Game Object Variable")]
public class GameObjectVariable : BaseVariable<GameObject>
{
}
