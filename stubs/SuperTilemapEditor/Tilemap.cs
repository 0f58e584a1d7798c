// Stand-in for Super Tilemap Editor's Tilemap, Tileset and BrushUtil (CreativeSpore.SuperTilemapEditor).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    // Tile data layout: bits 0-15 tile id, bits 16-27 brush id, bits 28-31 flags; 0xFFFFFFFF is an empty cell.
    public static class Tileset
    {
        public const uint k_TileData_Empty = 0xFFFFFFFF;
        public static int GetBrushIdFromTileData(uint tileData) { return tileData == k_TileData_Empty ? 0 : (int)((tileData >> 16) & 0xFFF); }
    }

    public static class BrushUtil
    {
        public static int GetGridX(Vector2 localPos, Vector2 cellSize) { return (int)Math.Floor((localPos.x + 1e-5f) / cellSize.x); }
        public static int GetGridY(Vector2 localPos, Vector2 cellSize) { return (int)Math.Floor((localPos.y + 1e-5f) / cellSize.y); }
    }

    // A grid of tile data that grows as tiles are set; unset cells and cells outside read as empty.
    public class Tilemap : MonoBehaviour
    {
        public Vector2 CellSize = new Vector2(1, 1);
        Dictionary<(int, int), uint> tiles = new Dictionary<(int, int), uint>();

        public int MinGridX { get; private set; }
        public int MaxGridX { get; private set; }
        public int MinGridY { get; private set; }
        public int MaxGridY { get; private set; }
        public int GridWidth { get { return MaxGridX - MinGridX + 1; } }
        public int GridHeight { get { return MaxGridY - MinGridY + 1; } }

        public uint GetTileData(int gridX, int gridY)
        {
            uint d;
            return tiles.TryGetValue((gridX, gridY), out d) ? d : Tileset.k_TileData_Empty;
        }

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            MinGridX = Math.Min(MinGridX, gridX); MaxGridX = Math.Max(MaxGridX, gridX);
            MinGridY = Math.Min(MinGridY, gridY); MaxGridY = Math.Max(MaxGridY, gridY);
            if (tileData == Tileset.k_TileData_Empty) tiles.Remove((gridX, gridY));
            else tiles[(gridX, gridY)] = tileData;
        }
    }
}
