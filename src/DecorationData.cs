/*
 * Asset holding two integers, Effect and a radius counted in tiles.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Data/Decoration Data")]
public class DecorationData : ScriptableObject
{
    public int Effect;
    public int TileRadius;
}
