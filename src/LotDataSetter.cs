/*
 * Scene placeholder that turns itself into a lot when play starts. It snaps its position to a cell
 * on the "Lots" tilemap, builds the tile list, spawns the lot prefab with the configured data,
 * announces each tile with the new lot and then destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class LotDataSetter : MonoBehaviour
{
    [SerializeField] private ShopData shopData;
    [SerializeField] private float rent;
    [SerializeField, Range(0, 1)] private float commission;
    [SerializeField] private int contractLength;
    [SerializeField] private int maintenanceLevel;
    [SerializeField] private bool destroyed;
    [SerializeField] private List<Vector3Int> additionalPositions;
    [SerializeField] private int entranceTilePositionIndex;
    [SerializeField] private Vector3 entranceShift;

    [SerializeField] private GameObject lotPrefab;
    [SerializeField] private Vector3GOEvent lotAddedEvent;
    
    private Tilemap lotTilemap;

    private void Awake()
    {
        // Requires a GameObject named "Lots" with a Tilemap.
        lotTilemap = GameObject.Find("Lots").GetComponent<Tilemap>();
    }

    private void Start()
    {
        var position = lotTilemap.WorldToCell(transform.position);
        
        var positions = new List<Vector3Int>();
        positions.Add(position);
        foreach (var relativePosition in additionalPositions)
        {
            // Offsets are relative to the anchor cell: anchor (3,4,0) with offset (1,0,0) gives
            // (4,4,0).
            positions.Add(position + relativePosition);
        }
        
        var lot = Instantiate(lotPrefab, transform.parent);
        
        // Index 0 is the anchor cell and 1 onward are the additional positions; an index past the
        // list end throws ArgumentOutOfRangeException.
        lot.GetComponent<LotManager>().SetInitialData(shopData, rent, commission, contractLength, maintenanceLevel, destroyed, positions, positions[entranceTilePositionIndex], entranceShift);
        
        foreach (var pos in positions)
        {
            lotAddedEvent.Raise((pos, lot));
        }

        // Destroyed after spawning, so the placeholder only serves as set-up data.
        Destroy(gameObject);
    }
}
