using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// A ScriptableObject Container for storing an Unity Tilemap object.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Tilemap Variable")]
public class TilemapVariable : BaseVariable<Tilemap>
{
    
}
