// Stand-in for the Unity engine, not Unity itself: UI texts and buttons, and tilemaps, with the members
// that src/ uses.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    public class Tilemap : Component
    {
        readonly Dictionary<(int, int), TileBase> tiles = new Dictionary<(int, int), TileBase>();

        public void SetTile(Vector3Int position, TileBase tile) => tiles[(position.x, position.y)] = tile;

        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                {
                    return default;
                }
                int x = tiles.Keys.Min(k => k.Item1), y = tiles.Keys.Min(k => k.Item2);
                return new BoundsInt { x = x, y = y, size = new Vector3Int(tiles.Keys.Max(k => k.Item1) - x + 1, tiles.Keys.Max(k => k.Item2) - y + 1, 1) };
            }
        }

        /// <summary>The block's tiles row by row from its lower-left cell, x fastest; null where there is none.</summary>
        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            var block = new TileBase[bounds.size.x * bounds.size.y];
            for (int i = 0; i < block.Length; i++)
            {
                block[i] = tiles.GetValueOrDefault((bounds.x + i % bounds.size.x, bounds.y + i / bounds.size.x));
            }
            return block;
        }

        /// <summary>The cell's lower-left corner: cell x and y lie on world x and z, from the tilemap's position.</summary>
        public Vector3 CellToWorld(Vector3Int cell) => transform.position + new Vector3(cell.x, 0, cell.y);
    }
}
