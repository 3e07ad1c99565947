/*
 * Asset holding one color, edited in the inspector as HDR with alpha.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Color Data")]
public class ColorData : ScriptableObject
{
    [ColorUsage(true,true)] public Color Color;
}
