/*
 * Holds one grid cell's pathfinding data: walkability, grid and cell coordinates, neighbours, A*
 * costs where fCost is gCost plus hCost, and a parent link for tracing a path back.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldTile : MonoBehaviour
{
    public int gCost;

    public int hCost;

    public int fCost => gCost + hCost;

    public bool walkable = true;

    public int gridX;

    public int gridY;

    public int cellX;

    public int cellY;

    public List<WorldTile> myNeighbours;

    public WorldTile parent;

    public WorldTile(bool _walkable, int _gridX, int _gridY)
    {
        walkable = _walkable;
        gridX = _gridX;
        gridY = _gridY;
    }
}
