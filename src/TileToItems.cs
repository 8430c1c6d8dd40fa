/*
 * Spawns the items of an ItemList prefab onto the cells painted in a Tilemap, one item per cell,
 * and reports where the requested items landed. itemList is set only in Start, so PlaceItems must
 * run after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileToItems : MonoBehaviour
{
    public Tilemap tileMap;
    public GameObject itemListPrefab;
    public GameObject prefabParent;
    public bool shuffleItems = true;

    [HideInInspector]
    public ItemList itemList { get; private set; }

    private void Start()
    {
        itemList = Instantiate(itemListPrefab, gameObject.transform).GetComponent<ItemList>();
        tileMap.gameObject.SetActive(false);
    }

    /// <summary>
    /// The first itemCount slots of items hold 1-based item indices, and 0 marks a cell left empty;
    /// shuffling then sends items to random cells. Example: 5 tiles and 3 items give [1, 2, 3, 0,
    /// 0], which might shuffle to [0, 3, 1, 0, 2]. locations[k] receives the position of
    /// findItems[k], and ids that are never placed stay at Vector3.zero, which PlaceFlares skips.
    /// </summary>
    public Vector3[] PlaceItems(GameItem.ItemId[] findItems)
    {
        var locations = new Vector3[findItems.Length];
        List<Vector2Int> tiles = TilesToVectors();
        int tileCount = tiles.Count;
        int itemCount = itemList.itemList.Length;
        int[] items = new int[tileCount];

        for (int i = 0; i < itemCount; i++)
        {
            items[i] = i + 1;
        }
        if (shuffleItems)
        {
            Shuffle(items);
        }

        for (int i = 0; i < tileCount; i++)
        {
            if (items[i] == 0)
            {
                continue;
            }
            int index = items[i] - 1;
            Vector2Int tile = tiles[i];
            Vector3 world = tileMap.CellToWorld(new Vector3Int(tile.x, tile.y, 0));
            GameItem item = itemList.itemList[index];
            Vector3 offset = Vector3.zero;
            // Items sit at height 0 on the cell's corner, with tile y mapped to world z.
            Vector3 position = new Vector3(world.x + offset.x, offset.y, world.z + offset.z);
            GameObject go = Instantiate(item.gameObject, position, Quaternion.identity);
            if (prefabParent != null)
            {
                go.transform.parent = prefabParent.transform;
            }
            int find = Array.IndexOf(findItems, item.itemId);
            if (find >= 0)
            {
                locations[find] = position;
            }
        }

        return locations;
    }


    /// <summary>
    /// Swaps each slot with a slot chosen at random from the whole array.
    /// </summary>
    private void Shuffle(int[] list)
    {
        int max = list.Length;
        for (int i = 0; i < max; i++)
        {
            int j = UnityEngine.Random.Range(0, max);
            if (i != j)     // swap
            {
                int temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }

    /// <summary>
    /// Collects the cell coordinates of every non-empty Tile, bottom row first.
    /// </summary>
    private List<Vector2Int> TilesToVectors()
    {
        BoundsInt bounds = tileMap.cellBounds;
        var allTiles = tileMap.GetTilesBlock(bounds);
        int width = bounds.size.x;
        int height = bounds.size.y;
        List<Vector2Int> tiles = new List<Vector2Int>();
        for (int r = 0; r < height; r++)
        {
            for (int c = 0; c < width; c++)
            {
                int arrayIndex = r * width + c;
                if (allTiles[arrayIndex] is Tile tile)
                {
                    tiles.Add(new Vector2Int(bounds.x + c, bounds.y + r));
                }
            }
        }
        return tiles;
    }
}
