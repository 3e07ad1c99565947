/*
 * Extends Unity's rule tile with an integer door direction stored on the tile asset.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class DoorRuleTile : RuleTile
{
    public int doorDirection;
}
