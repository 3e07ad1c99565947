/*
 * Draws a lot's state on a tilemap it creates at runtime under the scene's "Grid" object, and uses
 * a sprite, an animator flag and particle effects on its own GameObject. ShowOverlay first resets
 * every effect, then applies the effect that matches the LotState, and paints either a state tile
 * or a wear tile chosen from the maintenance level over the lot's tile positions. For the Realtor
 * state a coroutine cycles sprites until the next ShowOverlay call stops it. RemoveOverlay clears
 * tiles, and DestroyTilemap deletes the created tilemap object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class OverlayManager : MonoBehaviour
{
    [SerializeField]
    private Tile[] damageTiles;

    [SerializeField]
    private Tile movingInTile;

    [SerializeField]
    private Tile renovationTile;

    [SerializeField]
    private Tile realtorTile;

    [SerializeField]
    private Tile destroyedTile;

    [SerializeField]
    private Tile disasterTile;

    [SerializeField]
    private ParticleSystem dustParticles;

    [SerializeField]
    private ParticleSystem fireParticles;

    [SerializeField]
    private Sprite phoneSprite;

    [SerializeField]
    private Sprite expiringSprite;

    [SerializeField]
    private List<Sprite> realtorSprites;

    [SerializeField]
    private Sprite offersSprite;

    private Tilemap overlayTilemap;

    private SpriteRenderer spriteRenderer;

    private Coroutine spriteAnimation;

    private Animator animator;

    private void Awake()
    {
        var grid = GameObject.Find("Grid").GetComponent<Grid>();

        spriteRenderer = GetComponent<SpriteRenderer>();

        // Each instance owns a separate "LotOverlay" tilemap on the "Overlay" sorting layer, so
        // clearing or destroying it affects only this lot.
        var tilemapObject = new GameObject("LotOverlay");
        tilemapObject.AddComponent<Tilemap>();
        var renderer = tilemapObject.AddComponent<TilemapRenderer>();
        renderer.sortingLayerName = "Overlay";
        tilemapObject.transform.SetParent(grid.transform);
        overlayTilemap = tilemapObject.GetComponent<Tilemap>();

        animator = GetComponent<Animator>();
    }

    public void ShowOverlay(LotState lotState, List<Vector3Int> tilePositions, int maintenanceLevel)
    {
        // Resetting everything first leaves only the new state's effects visible. Tiles are not
        // cleared here; one of the two switches below overwrites every given position.
        dustParticles.Clear();
        dustParticles.Stop();
        fireParticles.Clear();
        fireParticles.Stop();
        spriteRenderer.enabled = false;
        animator.SetBool("PhoneIsBuzzing", false);

        if(spriteAnimation != null)
        {
            StopCoroutine(spriteAnimation);
        }

        switch(lotState)
        {
            case LotState.MovingIn:
                SetTiles(movingInTile, tilePositions);
                dustParticles.Play();
                break;
            case LotState.Renovating:
                SetTiles(renovationTile, tilePositions);
                dustParticles.Play();
                break;
            case LotState.Realtor:
                spriteRenderer.sprite = realtorSprites[0];
                spriteRenderer.enabled = true;
                spriteAnimation = StartCoroutine(AnimateSprites(realtorSprites));
                break;
            case LotState.Destroyed:
                SetTiles(destroyedTile, tilePositions);
                break;
            case LotState.Disaster:
                fireParticles.Play();
                break;
            case LotState.Empty:
                spriteRenderer.sprite = phoneSprite;
                spriteRenderer.enabled = true;
                animator.SetBool("PhoneIsBuzzing", true);
                break;
            case LotState.Offers:
                spriteRenderer.sprite = offersSprite;
                spriteRenderer.enabled = true;
                break;
        }

        switch (lotState)
        {
            case LotState.MovingIn:
            case LotState.Renovating:
            case LotState.Destroyed:
                break;
            default:
                // States that paint their own tile skip the wear tile, and all other states pick
                // one tile per band of 20 maintenance points. Example: level 45 gives 45 / 20 = 2
                // and so damageTiles[2], which means damageTiles needs an entry at index
                // maintenanceLevel / 20.
                SetTiles(damageTiles[maintenanceLevel / 20], tilePositions);
                break;
        }
    }

    /// <summary>
    /// Only swaps the sprite; the next ShowOverlay disables it again.
    /// </summary>
    public void ShowExpiringOverlay()
    {
        spriteRenderer.sprite = expiringSprite;
        spriteRenderer.enabled = true;
    }

    public void RemoveOverlay()
    {
        overlayTilemap.ClearAllTiles();
    }

    public void RemoveOverlay(Vector3Int tilePosition)
    {
        overlayTilemap.SetTile(tilePosition, null);
    }

    public void DestroyTilemap()
    {
        Destroy(overlayTilemap.gameObject);
    }

    private void SetTiles(Tile tile, List<Vector3Int> tilePositions)
    {
        foreach (var pos in tilePositions)
        {
            overlayTilemap.SetTile(pos, tile);
        }
    }

    private IEnumerator AnimateSprites(List<Sprite> sprites)
    {
        spriteRenderer.enabled = true;

        int currentSpriteIndex = 0;
        // The delay grows with the sprite count, so 6 sprites give 6 / 60 = 0.1 seconds per frame,
        // and the 0.2 default is always overwritten before use.
        animationDelay = sprites.Count / 60f;

        // Loops forever and ends only through StopCoroutine in ShowOverlay or when this object is
        // disabled or destroyed.
        while (true)
        {
            spriteRenderer.sprite = sprites[currentSpriteIndex];
            currentSpriteIndex = (currentSpriteIndex + 1) % sprites.Count;
            yield return new WaitForSeconds(animationDelay);
        }
    }

    float animationDelay = 0.2f;
}
