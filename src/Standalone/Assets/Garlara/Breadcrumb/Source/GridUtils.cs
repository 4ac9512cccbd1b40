/*
 * Computes positions for items laid out row by row in a fixed number of columns. x grows to the
 * right from the padding and y goes down from it, so later rows get negative offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridUtils
{
    public struct GridParameters
    {
        public Vector2 spacing;
        public Vector2 cellSize;
        public int columnCount;
        public Vector4 padding;

        public GridParameters(Vector2 cellSize, Vector2 spacing, int columnCount, Vector4 offset)
        {
            this.spacing = spacing;
            this.cellSize = cellSize;
            this.columnCount = columnCount;
            this.padding = offset;
        }
    }

    /// <summary>
    /// With cellSize (100,50), spacing (10,5), 3 columns and padding (20,30), item 4 sits at column
    /// 1, row 1, giving x = 20 + 10 + 100 = 130 and y = 30 - 5 - 50 = -25. Only padding.x and .y
    /// are used. columnCount must be positive, since zero makes the integer % and / throw. A count
    /// of zero or less returns an empty list.
    /// </summary>
    public static List<Vector2> GetPositionForItems(int itemCount, GridParameters gridParams)
    {
        List<Vector2> lPositions = new List<Vector2>();

        for (int i = 0; i < itemCount; i++)
        {
            Vector2 lPosition = Vector2.zero;

            lPosition.x += gridParams.padding.x;
            lPosition.x += gridParams.spacing.x * (i % gridParams.columnCount);
            lPosition.x += gridParams.cellSize.x * (i % gridParams.columnCount);

            lPosition.y += gridParams.padding.y;
            lPosition.y -= gridParams.spacing.y * (i / gridParams.columnCount);
            lPosition.y -= gridParams.cellSize.y * (i / gridParams.columnCount);

            lPositions.Add(lPosition);

        }

        return lPositions;
    }
}
