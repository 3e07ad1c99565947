using UnityEngine;

/// <summary>
///     A ScriptableObject Container for storing a reference to an Unity Sprite object.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Sprite Variable")]
public class SpriteVariable : BaseVariable<Sprite>
{
}
