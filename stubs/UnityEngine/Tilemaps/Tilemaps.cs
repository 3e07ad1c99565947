// Stand-in for Unity's API: Grid, Tilemap and tiles (UnityEngine.Tilemaps, with the 2D extras' RuleTile).
// A 1x1 grid; a tile whose TileData names a gameObject gets that object instantiated at the cell centre.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Grid : Behaviour { }
}

namespace UnityEngine.Tilemaps
{
    public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2, InstantiateGameObjectRuntimeOnly = 4 }

    public struct TileData
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public GameObject gameObject { get; set; }
        public TileFlags flags { get; set; }
        public Tile.ColliderType colliderType { get; set; }
    }

    /// <summary>What a tile is told about the map that asks it for its data.</summary>
    public class ITilemap
    {
        internal ITilemap(Tilemap tilemap) { this.tilemap = tilemap; }
        internal readonly Tilemap tilemap;
    }

    public class TileBase : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }
    }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }

        [SerializeField] protected Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>
        /// Only sprite and color are filled in here, while Unity's Tile also sets gameObject,
        /// flags, transform and colliderType.
        /// </summary>
        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = m_Sprite;
            tileData.color = m_Color;
        }
    }

    public class RuleTile : TileBase { }

    public class TilemapRenderer : Renderer { }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        private readonly Dictionary<Vector3Int, Color> colors = new Dictionary<Vector3Int, Color>();
        private readonly Dictionary<Vector3Int, GameObject> instances = new Dictionary<Vector3Int, GameObject>();

        public Color color { get; set; } = Color.white;

        public Vector3Int WorldToCell(Vector3 position)
        {
            var local = position - transform.position;
            return new Vector3Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y), 0);
        }

        public Vector3 GetCellCenterWorld(Vector3Int cell) => transform.position + new Vector3(cell.x + 0.5f, cell.y + 0.5f);

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var tile) ? tile : null;

        public bool HasTile(Vector3Int position) => GetTile(position) != null;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (instances.TryGetValue(position, out var old))
            {
                instances.Remove(position);
                Destroy(old);
            }
            colors.Remove(position);
            if (tile == null)
            {
                tiles.Remove(position);
                return;
            }
            tiles[position] = tile;
            var data = new TileData { color = Color.white };
            tile.GetTileData(position, new ITilemap(this), ref data);
            if (data.gameObject != null)
            {
                var instance = Instantiate(data.gameObject, transform);
                instance.transform.position = GetCellCenterWorld(position);
                instances[position] = instance;
            }
        }

        public void ClearAllTiles()
        {
            foreach (var position in new List<Vector3Int>(tiles.Keys)) SetTile(position, null);
        }

        public void SetColor(Vector3Int position, Color color)
        {
            // The tile's LockColor flag is not checked here, while Unity leaves the color
            // unchanged for a tile with that flag.
            if (tiles.ContainsKey(position)) colors[position] = color;
        }

        /// <summary>The non-empty cells, for the player's `tiles` command.</summary>
        internal IEnumerable<KeyValuePair<Vector3Int, TileBase>> Cells => tiles;
    }
}
