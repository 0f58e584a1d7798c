/*
 * Converts grid coordinates to the centre of the cell: gridX = 2 with cell width 1 gives x = 2.5.
 * The first overload maps this to world space; the second returns it untransformed.
 */
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public static class TilemapUtils
    {
        public static Vector3 GetGridWorldPos(Tilemap tilemap, int gridX, int gridY)
        {
            return tilemap.transform.TransformPoint(new Vector2((gridX + 0.5f) * tilemap.CellSize.x, (gridY + 0.5f) * tilemap.CellSize.y));
        }

        public static Vector3 GetGridWorldPos(int gridX, int gridY, Vector2 cellSize)
        {
            return new Vector2((gridX + 0.5f) * cellSize.x, (gridY + 0.5f) * cellSize.y);
        }
    }
}
