/*
 * Flood fill over a tilemap's grid using a breadth-first queue of four-way neighbours. FloodFill
 * paints tiles in place. FloodFillPreview leaves the tilemap unchanged and appends the cells that
 * would be painted, in tilemap-local units. Both treat a cell as part of the region by comparing
 * brush ids when the starting tile has a nonzero brush id, and raw tile data otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public static class TilemapDrawingUtils
    {
        /// <summary>
        /// Wall-clock seconds after which FloodFill stops spreading and leaves the region partly
        /// painted.
        /// </summary>
        public const float k_timeToAbortFloodFill = 5f;

        public static void FloodFill(Tilemap tilemap, Vector2 vLocalPos, uint tileData)
        {
            //local floor
            int iGridX = BrushUtil.GetGridX(vLocalPos, tilemap.CellSize);
            int iGridY = BrushUtil.GetGridY(vLocalPos, tilemap.CellSize);
            FloodFill(tilemap, iGridX, iGridY, tileData);
        }
        public static void FloodFill(Tilemap tilemap, int gridX, int gridY, uint tileData)
        {
            float fTimeFillStarted = Time.realtimeSinceStartup;
            LinkedList<Point> visitedPoints = new LinkedList<Point>();
            uint originalTileData = tilemap.GetTileData(gridX, gridY);
            // The start cell is painted even when the fill does not spread.
            tilemap.SetTileData(gridX, gridY, tileData);
            bool useBrushIdToCompare = (Tileset.GetBrushIdFromTileData(originalTileData) != 0);
            // If the new tile matches the original under the chosen comparison, filling would
            // never end, so nothing spreads.
            if ((useBrushIdToCompare && Tileset.GetBrushIdFromTileData(originalTileData) != Tileset.GetBrushIdFromTileData(tileData))
                || (!useBrushIdToCompare && originalTileData != tileData))
            {
                visitedPoints.AddLast(new Point(gridX, gridY));
                while (visitedPoints.Count > 0)
                {
                    Point point = visitedPoints.First.Value;
                    visitedPoints.RemoveFirst();
                    foreach (Point offset in new Point[] { new Point(0, -1), new Point(0, 1), new Point(-1, 0), new Point(1, 0) })
                    {
                        Point neighbour = new Point(point.X + offset.X, point.Y + offset.Y);
                        uint otherTileData = tilemap.GetTileData(neighbour.X, neighbour.Y);
                        if (neighbour.X >= tilemap.MinGridX && neighbour.X <= tilemap.MaxGridX
                            && neighbour.Y >= tilemap.MinGridY && neighbour.Y <= tilemap.MaxGridY
                            && ((useBrushIdToCompare && Tileset.GetBrushIdFromTileData(originalTileData) == Tileset.GetBrushIdFromTileData(otherTileData))
                                || (!useBrushIdToCompare && originalTileData == otherTileData)))
                        {
                            visitedPoints.AddLast(neighbour);
                            // Cells are painted as they are queued. Since the new tile no longer
                            // matches the original, a painted cell is never queued twice, and no
                            // visited set is needed.
                            tilemap.SetTileData(neighbour.X, neighbour.Y, tileData);
                        }
                    }
                    float fFillElapsedTime = Time.realtimeSinceStartup - fTimeFillStarted;
                    // Checked after each dequeued cell; clearing the queue ends the loop.
                    if (fFillElapsedTime > k_timeToAbortFloodFill)
                    {
                        // abort flooding because it's taking too long
                        visitedPoints.Clear();
                    }
                }
            }
        }

        public static void FloodFillPreview(Tilemap tilemap, Vector2 vLocalPos, uint tileData, List<Vector2> outFilledPoints, uint maxPoints = uint.MaxValue)
        {
            //local floor
            int iGridX = BrushUtil.GetGridX(vLocalPos, tilemap.CellSize);
            int iGridY = BrushUtil.GetGridY(vLocalPos, tilemap.CellSize);
            FloodFillPreview(tilemap, iGridX, iGridY, tileData, outFilledPoints, maxPoints);
        }

        public static void FloodFillPreview(Tilemap tilemap, int gridX, int gridY, uint tileData, List<Vector2> outFilledPoints, uint maxPoints = uint.MaxValue)
        {
            if (gridX >= tilemap.MinGridX && gridX <= tilemap.MaxGridX
                        && gridY >= tilemap.MinGridY && gridY <= tilemap.MaxGridY)
            {
                // Marks cells already collected, because the preview does not paint them. The
                // index is (y - MinGridY) * GridWidth + (x - MinGridX): with MinGridX = -2,
                // MinGridY = -1 and GridWidth = 5, cell (0,0) maps to 7.
                bool[] avoidanceGrid = new bool[tilemap.GridWidth * tilemap.GridHeight];
                LinkedList<Point> visitedPoints = new LinkedList<Point>();
                uint originalTileData = tilemap.GetTileData(gridX, gridY);
                // The start cell is always reported, even when the fill does not spread. Positions
                // are grid coordinates times CellSize, so cell (3,2) with 0.5 cells gives (1.5,
                // 1). The list is appended to, not cleared.
                outFilledPoints.Add(Vector2.Scale(new Vector2(gridX, gridY), tilemap.CellSize));
                avoidanceGrid[(gridY - tilemap.MinGridY) * tilemap.GridWidth + gridX - tilemap.MinGridX] = true;
                bool useBrushIdToCompare = (Tileset.GetBrushIdFromTileData(originalTileData) != 0);
                if ((useBrushIdToCompare && Tileset.GetBrushIdFromTileData(originalTileData) != Tileset.GetBrushIdFromTileData(tileData))
                || (!useBrushIdToCompare && originalTileData != tileData))
                {
                    visitedPoints.AddLast(new Point(gridX, gridY));
                    while (visitedPoints.Count > 0)
                    {
                        Point point = visitedPoints.First.Value;
                        visitedPoints.RemoveFirst();

                        foreach (Point offset in new Point[] { new Point(0, -1), new Point(0, 1), new Point(-1, 0), new Point(1, 0) })
                        {
                            Point neighbour = new Point(point.X + offset.X, point.Y + offset.Y);
                            if (neighbour.X >= tilemap.MinGridX && neighbour.X <= tilemap.MaxGridX
                                && neighbour.Y >= tilemap.MinGridY && neighbour.Y <= tilemap.MaxGridY
                                && avoidanceGrid[(neighbour.Y - tilemap.MinGridY) * tilemap.GridWidth + neighbour.X - tilemap.MinGridX] == false)
                            {
                                uint otherTileData = tilemap.GetTileData(neighbour.X, neighbour.Y);
                                if ((useBrushIdToCompare && Tileset.GetBrushIdFromTileData(originalTileData) == Tileset.GetBrushIdFromTileData(otherTileData))
                                    || (!useBrushIdToCompare && originalTileData == otherTileData))
                                {
                                    visitedPoints.AddLast(neighbour);
                                    avoidanceGrid[(neighbour.Y - tilemap.MinGridY) * tilemap.GridWidth + neighbour.X - tilemap.MinGridX] = true;
                                    outFilledPoints.Add(Vector2.Scale(new Vector2(neighbour.X, neighbour.Y), tilemap.CellSize));
                                    // Counts every entry in the list, including any it held before
                                    // the call, and stops as soon as maxPoints is reached.
                                    if (outFilledPoints.Count >= maxPoints)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private struct Point
        {
            public int X;

            public int Y;

            public Point(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }
    }
}
