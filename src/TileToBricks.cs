/*
 * Turns a painted Tilemap into 3D bricks at Start and then hides the tilemap. Each tile's sprite
 * name is looked up in tileNames to get an index, which selects both the material and the texture
 * scale. Wall mode merges equal neighbouring tiles into straight runs of at most maxRun cells.
 * Floor mode merges them into rectangles of any size. Each covered cell is set to -1 so later
 * cells skip it, and CreateBrick places and stretches one prefab per run, with tile rows running
 * along world z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileToBricks : MonoBehaviour
{
    public Tilemap tileMap;
    public GameObject brickPrefab;
    public GameObject prefabParent;

    public Vector3 centerOffset;
    public BrickType brickType;
    public int maxRun = 8;
    public string[] tileNames;
    public Material[] materials;
    public float[] textureScale;

    private Dictionary<string, int> tileNameToIndexMap;

    public enum BrickType
    {
        Wall,
        Floor
    }

    private void Start()
    {
        CreateTileNameToIndexMap();
        if (brickType == BrickType.Wall)
        {
            TilesToWalls();
        }
        else if (brickType == BrickType.Floor)
        {
            TilesToFloors();
        }
        else
        {
            TilesToBricks();
        }
        tileMap.gameObject.SetActive(false);
    }

    /// <summary>
    /// Add throws on a repeated name, so each entry in tileNames must be distinct.
    /// </summary>
    private void CreateTileNameToIndexMap()
    {
        int size = tileNames.Length;
        tileNameToIndexMap = new Dictionary<string, int>(size);
        for (int i = 0; i < size; i++)
        {
            tileNameToIndexMap.Add(tileNames[i], i);
        }
    }

    #region Index operations

    // Creates an array of tile indices with (0,0) = the lower left corner
    private int[,] TilesToIndices()
    {
        BoundsInt bounds = tileMap.cellBounds;
        var allTiles = tileMap.GetTilesBlock(bounds);
        int width = bounds.size.x;
        int height = bounds.size.y;
        int[,] tiles = new int[height, width];  // [row, col] or [y, x]
        for (int r = 0; r < height; r++)
        {
            for (int c = 0; c < width; c++)
            {
                int index = -1;
                int arrayIndex = r * width + c;
                // GetTilesBlock fills x fastest, then y, so row r, column c sits at r * width + c.
                // Empty cells and entries that are not Tile stay -1. A sprite name missing from
                // tileNames throws KeyNotFoundException.
                if (allTiles[arrayIndex] is Tile tile)
                {
                    index = tileNameToIndexMap[tile.sprite.name];
                }
                tiles[r, c] = index;    // -1 not found
            }
        }
        return tiles;
    }

    /// <summary>
    /// The Clear methods mark cells as used by writing -1, which the Extent methods treat as empty,
    /// so no cell ends up in two bricks.
    /// </summary>
    private void ClearRight(ref int[,] tiles, int i, int j, int dx)
    {
        int end = j + dx;
        for (int x = j; x < end; x++)
        {
            tiles[i, x] = -1;
        }
    }

    private void ClearDown(ref int[,] tiles, int i, int j, int dy)
    {
        int end = i + dy;
        for (int y = i; y < end; y++)
        {
            tiles[y, j] = -1;
        }
    }

    private void ClearBlock(ref int[,] tiles, int i, int j, int dx, int dy)
    {
        int end = i + dy;
        for (int y = i; y < end; y++)
        {
            ClearRight(ref tiles, y, j, dx);
        }
    }

    /// <summary>
    /// Finds the largest rectangle of equal cells with (i, j) as its first corner. It moves through
    /// higher rows while column j keeps the value, narrows the width to the shortest row run seen
    /// so far and keeps the biggest width × height. Example: row runs of 4, 3 and 1 give areas 4, 6
    /// and 3, so it returns (3, 2).
    /// </summary>
    private (int, int) ExtentBlock(ref int[,] tiles, int i, int j, int sx, int sy)
    {
        int max = 1;
        int maxX = 1;
        int maxY = 1;
        int smallest = 0;
        int value = tiles[i, j];
        int start = i;
        int runY = 1;
        while (start < sy)
        {
            if (tiles[start, j] != value)
            {
                break;
            }
            int run = ExtentRight(ref tiles, start, j, sx);
            // smallest is 0 only before the first row. Every row checked starts with the same
            // non-negative value, so each run is at least 1.
            if (smallest == 0 || run < smallest)
            {
                smallest = run;
            }
            int block = smallest * runY;
            if (block > max)
            {
                maxY = runY;
                maxX = smallest;
                max = block;
            }
            ++start; ++runY;
        }

        return (maxX, maxY);
    }

    /// <summary>
    /// Counts equal cells from column j to the right, stopping before column s or at the first
    /// different value. An empty cell gives 0.
    /// </summary>
    private int ExtentRight(ref int[,] tiles, int i, int j, int s)
    {
        int extent = 1;
        int value = tiles[i, j];
        if (value < 0)
        {
            return 0;
        }
        for (int jj = j + 1; jj < s; jj++)
        {
            if (tiles[i, jj] != value)
            {
                break;
            }
            ++extent;
        }
        return extent;
    }

    /// <summary>
    /// Counts the same way along increasing row index, bounded by row s.
    /// </summary>
    private int ExtentDown(ref int[,] tiles, int i, int j, int s)
    {
        int extent = 1;
        int value = tiles[i, j];
        if (value < 0)
        {
            return 0;
        }
        for (int ii = i + 1; ii < s; ii++)
        {
            if (tiles[ii, j] != value)
            {
                break;
            }
            ++extent;
        }
        return extent;
    }

    #endregion Index operations

    #region Create Bricks

    /// <summary>
    /// Each non-empty cell takes the longer of its horizontal and vertical runs, each capped at
    /// maxRun, and ties go horizontal. Example: runX 3 and runY 5 make a 1 × 5 brick. Runs of 10
    /// and 2 make an 8 × 1 brick and leave the last two cells for later bricks.
    /// </summary>
    private void TilesToWalls()
    {
        BoundsInt bounds = tileMap.cellBounds;
        int[,] tiles = TilesToIndices();
        int h = tiles.GetLength(1);
        int v = tiles.GetLength(0);
        for (int i = 0; i < v; i++)
        {
            for (int j = 0; j < h; j++)
            {
                int sx = 1;
                int sy = 1;
                int index = tiles[i, j];
                int runX, runY;
                if (index >= 0)
                {
                    runX = ExtentRight(ref tiles, i, j, h);
                    runY = ExtentDown(ref tiles, i, j, v);
                    if (runX > maxRun)
                    {
                        runX = maxRun;
                    }
                    if (runY > maxRun)
                    {
                        runY = maxRun;
                    }
                    if (runX >= runY)
                    {
                        sx = runX;
                        ClearRight(ref tiles, i, j, sx);
                    } else
                    {
                        sy = runY;
                        ClearDown(ref tiles, i, j, sy);
                    }
                    // Adding bounds.x and bounds.y turns array indices back into tilemap cell
                    // coordinates.
                    CreateBrick(bounds.x + j, bounds.y + i, sx, sy, index);
                }
            }
        }
    }

    /// <summary>
    /// Unlike walls, floor rectangles are not capped by maxRun.
    /// </summary>
    private void TilesToFloors()
    {
        BoundsInt bounds = tileMap.cellBounds;
        int[,] tiles = TilesToIndices();
        int h = tiles.GetLength(1);
        int v = tiles.GetLength(0);
        for (int i = 0; i < v; i++)
        {
            for (int j = 0; j < h; j++)
            {
                int index = tiles[i, j];
                int runX, runY;
                if (index >= 0)
                {
                    (runX, runY) = ExtentBlock(ref tiles, i, j, h, v);
                    ClearBlock(ref tiles, i, j, runX, runY);
                    CreateBrick(bounds.x + j, bounds.y + i, runX, runY, index);
                }
            }
        }
    }

    /// <summary>
    /// CellToWorld gives the cell's corner, so centerOffset is scaled by the brick's size in cells
    /// to reach the middle of the merged block. Height comes from centerOffset.y alone, and tile y
    /// maps to world z. Example: a 3 × 2 brick uses 3 × centerOffset.x and 2 × centerOffset.z.
    /// </summary>
    private void CreateBrick(int x, int y, float scaleX, float scaleY, int index)
    {
        Vector3 world = tileMap.CellToWorld(new Vector3Int(x, y, 0));
        Vector3 offset = new Vector3(centerOffset.x * scaleX, centerOffset.y, centerOffset.z * scaleY);
        Vector3 position = new Vector3(world.x + offset.x, offset.y, world.z + offset.z);
        GameObject go = Instantiate(brickPrefab, position, Quaternion.identity);
        if (prefabParent != null)
        {
            go.transform.parent = prefabParent.transform;
        }
        var v = go.transform.localScale;
        go.transform.localScale = new Vector3(v.x * scaleX, v.y, v.z * scaleY);
        var renderer = go.GetComponent<MeshRenderer>();
        // Renderer.materials returns a copy, so the array is edited and assigned back to replace
        // the first slot.
        Material[] mats = renderer.materials;
        float texScale = textureScale[index];
        mats[0] = materials[index];
        renderer.materials = mats;
        if (brickType == BrickType.Wall)
        {
            float maxXZ = Mathf.Max(scaleX, scaleY);
            // Walls tile the texture along their longest side. Vertical tiling uses the prefab
            // height.
            renderer.material.SetTextureScale("_MainTex", new Vector2(maxXZ, v.y) * texScale);
        } else if (brickType == BrickType.Floor)
        {
            // Floors repeat the texture once per cell in each direction, times texScale; a 3 × 2
            // floor with a scale of 0.5 gets (1.5, 1).
            renderer.material.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY) * texScale);
        }
    }

    /// <summary>
    /// Makes one 1 × 1 brick per non-empty cell, with no merging.
    /// </summary>
    private void TilesToBricks()
    {
        BoundsInt bounds = tileMap.cellBounds;
        int[,] tiles = TilesToIndices();
        int h = tiles.GetLength(1);   // column count
        int v = tiles.GetLength(0);   // row count
        for (int i = 0; i < v; i++)
        {
            for (int j = 0; j < h; j++)
            {
                int index = tiles[i, j];
                if (index >= 0)
                {
                    CreateBrick(bounds.x + j, bounds.y + i, 1f, 1f, index);
                }
            }
        }
    }
    #endregion Create Bricks
}
