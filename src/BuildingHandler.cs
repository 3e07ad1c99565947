using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public abstract class BuildingHandler : MonoBehaviour
{
    private List<Vector3Int> tilePositions = new List<Vector3Int>();
    
    public abstract float BuildingCosts { get; }
    public abstract string ButtonDescription { get; }

    /// <summary>
    /// Initialize the handler with a list of its tile positions and create a "building" object
    /// </summary>
    public abstract void Setup(List<Vector3Int> positions, Vector3Int entranceTilePosition, Vector3 entranceDirection);

    /// <summary>
    /// Called when the player wants to open the handler from the overview
    /// </summary>
    public abstract void DirectClick();
    
    /// <summary>
    /// Called when the player wants to open the handler from the notification
    /// </summary>
    public abstract void NotificationClick();

    /// <summary>
    /// Called before the building is released to check if the building is still empty
    /// </summary>
    public abstract bool CanBeReleased();

    /// <summary>
    /// Returns the position and direction vector of the entrance
    /// </summary>
    public abstract (Vector3Int position, Vector3 direction) GetEntrance();
    
    /// <summary>
    /// Sets the position and direction vector of the entrance and additional objects like signs 
    /// </summary>
    public abstract void SetEntrance(Vector3Int position, Vector3 direction);

    /// <summary>
    /// Hides the entrance and additional objects like signs
    /// </summary>
    public abstract void HideEntrance();

    public List<Vector3Int> GetTilePositions()
    {
        return tilePositions;
    }

    public int GetTilePositionsCount()
    {
        return tilePositions.Count;
    }

    /// <summary>
    /// Add a tile position and call functions of all "building" objects
    /// </summary>
    public virtual void AddTilePosition(Vector3Int position)
    {
        tilePositions.Add(position);
    }

    /// <summary>
    /// Removes a tile position and calls functions of all "building" objects
    /// </summary>
    public virtual void RemoveTilePosition(Vector3Int position)
    {
        tilePositions.Remove(position);
    }
}
