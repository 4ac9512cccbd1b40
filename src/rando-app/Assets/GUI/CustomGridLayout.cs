/*
 * Lays out child RectTransforms in a fixed number of equal-width columns, where each row is as
 * tall as the tallest preferred height among its cells, so rows can differ in height.
 * CalculateLayoutInputHorizontal sets columnWidth and reports the width.
 * CalculateLayoutInputVertical groups children into rows, storing each row's height in
 * heightByLine and their sum in totalHeight. SetCellsAlongAxis then sizes cells on axis 0 and
 * positions them on axis 1 from that shared state, so the vertical input pass must run before
 * SetLayoutVertical. startCorner and startAxis choose the fill order and the side the first cell
 * sits on.
 */
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layout class to replace original Grid to fix stackability issue with nested structures
    /// </summary>
    public class CustomGridLayout : LayoutGroup
    {
        /// <summary>
        /// Which corner should the first cell be placed?
        /// </summary>

        public enum Corner
        {
            /// <summary>
            /// SetCellsAlongAxis decodes these values: value % 2 gives the horizontal side (1 =
            /// right) and value / 2 the vertical side (1 = bottom), so LowerRight = 3 gives 1 and 1
            /// and mirrors both column and row.
            /// </summary>
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3
        }

        /// <summary>
        /// Which axis should cells be placed along first
        /// </summary>

        public enum Axis
        {
            /// <summary>
            /// Horizontal fills a row before moving to the next one; Vertical fills a column top to
            /// bottom before the next column, e.g. 5 children in 2 columns form rows
            /// {0,1},{2,3},{4} versus {0,3},{1,4},{2}.
            /// </summary>
            Horizontal = 0,
            Vertical = 1
        }

        /// <summary>
        /// Constraint for the number of cells.
        /// </summary>
        public enum Constraint
        {
            /// <summary>
            /// Constrain the number of columns to a fixed count.
            /// </summary>
            FixedColumnCount = 1
        }

        [SerializeField]
        protected CustomGridLayout.Corner m_StartCorner;
        [SerializeField]
        protected CustomGridLayout.Axis m_StartAxis;
        /// <summary>
        /// Whole-pixel column width, set in CalculateLayoutInputHorizontal and set again for each
        /// child in SetCellsAlongAxis(0).
        /// </summary>
        private float columnWidth;
        /// <summary>
        /// Sum of all row heights without spacing, used to size the cell block when positioning.
        /// </summary>
        private float totalHeight;
        /// <summary>
        /// Tallest preferred height per row, indexed in fill order, so a bottom start corner reads
        /// it back to front.
        /// </summary>
        private float[] heightByLine;

        public CustomGridLayout.Corner startCorner
        {
            get
            {
                return this.m_StartCorner;
            }
            set
            {
                // LayoutGroup.SetProperty only assigns and marks the layout for rebuild when the
                // value differs, so each setter here triggers a relayout only on change.
                base.SetProperty<CustomGridLayout.Corner>(ref this.m_StartCorner, value);
            }
        }

        public CustomGridLayout.Axis startAxis
        {
            get
            {
                return this.m_StartAxis;
            }
            set
            {
                base.SetProperty<CustomGridLayout.Axis>(ref this.m_StartAxis, value);
            }
        }

        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;

        /// <summary>
        /// The spacing to use between layout elements in the grid on both axises.
        /// </summary>
        public Vector2 spacing
        {
            get
            {
                return this.m_Spacing;
            }
            set
            {
                base.SetProperty<Vector2>(ref this.m_Spacing, value);
            }
        }

        [SerializeField]
        protected CustomGridLayout.Constraint m_Constraint = Constraint.FixedColumnCount;
        /// <summary>
        /// Column count; SetCellsAlongAxis(0) reads this field directly rather than going through
        /// the constraint property.
        /// </summary>
        [SerializeField]
        protected int m_ConstraintCount = 2;

        /// <summary>
        /// Which constraint to use for the GridLayoutGroup.
        /// </summary>
        public CustomGridLayout.Constraint constraint
        {
            get
            {
                return this.m_Constraint;
            }
            set
            {
                base.SetProperty<CustomGridLayout.Constraint>(ref this.m_Constraint, value);
            }
        }

        /// <summary>
        /// How many columns to use for the constraint.
        /// </summary>
        public int constraintCount
        {
            get
            {
                return this.m_ConstraintCount;
            }
            set
            {
                base.SetProperty<int>(ref this.m_ConstraintCount, value);
            }
        }

        protected CustomGridLayout()
        {
        }

        public override void CalculateLayoutInputHorizontal()
        {
            // The base call rebuilds rectChildren, the list of layout children that the vertical
            // pass and SetCellsAlongAxis also iterate, so it has to come before anything reads
            // that list.
            base.CalculateLayoutInputHorizontal();
            int lColumnCount = 1;
            int minColumns = 1;

            if (constraint == Constraint.FixedColumnCount)
            {
                lColumnCount = minColumns = constraintCount;
            }

            // Width left for cells after padding and the gaps between columns, e.g. a 501-wide
            // rect with 20 horizontal padding, 10 spacing and 2 columns leaves 471.
            float lSize = rectTransform.rect.size.x - padding.horizontal - (lColumnCount - 1) * spacing.x;

            // Flooring 471 / 2 gives 235, and the reported min and preferred width rebuild the
            // total from it as 20 + 245 * 2 - 10 = 500, so rounding loses less than one pixel per
            // column; flexible width is -1.
            columnWidth = Mathf.FloorToInt((lSize / lColumnCount));

            // On se débrouille pour tenir compte du spacing
            SetLayoutInputForAxis(
                padding.horizontal + (columnWidth + spacing.x) * lColumnCount - spacing.x,
                padding.horizontal + (columnWidth + spacing.x) * minColumns - spacing.x,
                -1, 0
            );
        }

        public override void CalculateLayoutInputVertical()
        {
            // With a fixed column count, rows = ceil(children / count - 0.001): 5 children in 2
            // columns give 3 rows, while 4 give 1.999, rounded up to 2.
            int lRowCount = 0;
            if (constraint == Constraint.FixedColumnCount)
            {
                lRowCount = Mathf.CeilToInt(rectChildren.Count / (float)constraintCount - 0.001f);
            }

            totalHeight = 0;
            // Reallocated on every pass so its length matches the row count that positioning
            // indexes into.
            heightByLine = new float[lRowCount];
            for (int i = 0; i < lRowCount; i++)
            {
                float lCellMaxHeight = 0f;
                bool lHorizontalFill = startAxis == Axis.Horizontal;
                // Horizontal fill walks the consecutive indices i*count up to (i+1)*count - 1;
                // vertical fill starts at i and steps by the row count; both stop at the last
                // child, e.g. 5 children, 2 columns, vertical fill put children 1 and 4 in row 1.
                for (int j = lHorizontalFill ? i * constraintCount : i; (!lHorizontalFill || j < (i + 1) * constraintCount) && j < rectChildren.Count; j += lHorizontalFill ? 1 : lRowCount)
                {
                    float lCurrentCellHeight = LayoutUtility.GetPreferredHeight(rectChildren[j]);
                    lCellMaxHeight = Mathf.Max(lCellMaxHeight, lCurrentCellHeight);
                }
                heightByLine[i] = lCellMaxHeight;
                totalHeight += lCellMaxHeight;
            }
            // Padding plus all row heights plus one spacing per gap, e.g. rows 40, 60 and 20 with
            // 10 spacing and no padding give 140; min and preferred are equal and flexible is -1.
            float lVertSize = padding.vertical + totalHeight + spacing.y * (lRowCount - 1);
            SetLayoutInputForAxis(lVertSize, lVertSize, -1f, 1);
        }

        /* Cell positonning */
        public override void SetLayoutHorizontal()
        {
            SetCellsAlongAxis(0);
        }

        public override void SetLayoutVertical()
        {
            SetCellsAlongAxis(1);
        }

        private void SetCellsAlongAxis(int axis)
        {
            int lPositionEndPoint;

            // Decode startCorner into a horizontal flag (1 = start from the right) and a vertical
            // flag (1 = start from the bottom).
            int lStartCornerHorizontal = (int)startCorner % 2;
            int lStartCornerVertical = (int)startCorner / 2;

            // Cells are only sized along Horizontal axis
            if (axis == 0)
            {
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform lCurrentTransform = rectChildren[i];
                    // Registering with m_Tracker marks anchors, anchored position and size as
                    // driven by this layout, so they are locked in the Inspector and released when
                    // the tracker is cleared.
                    m_Tracker.Add(this, lCurrentTransform,
                        DrivenTransformProperties.Anchors |
                        DrivenTransformProperties.AnchoredPosition |
                        DrivenTransformProperties.SizeDelta);
                    // Same formula as CalculateLayoutInputHorizontal, so sizing does not rely on
                    // that pass's stored value; the result is identical for every child.
                    float lSizeX = rectTransform.rect.size.x - padding.horizontal - (m_ConstraintCount - 1) * spacing.x;
                    columnWidth = Mathf.FloorToInt((lSizeX / m_ConstraintCount));

                    // Anchors each cell to the parent's top-left corner, the reference point the
                    // offsets below are measured from.
                    lCurrentTransform.anchorMin = Vector2.up;
                    lCurrentTransform.anchorMax = Vector2.up;

                    // Each cell keeps its own preferred height rather than its row's height, so
                    // shorter cells in a tall row are not stretched.
                    lCurrentTransform.sizeDelta = new Vector2(columnWidth, LayoutUtility.GetPreferredHeight(lCurrentTransform));
                }

                return;
            }

            // Cells are only positionned along Vertical axis
            int lCellsPerRow;
            int lCellsPerColumn;
            int lPositionVectical;
            int lPositionHorizontal;
            int lCellSpanX;
            int lCellSpanY;

            lCellsPerRow = 1;
            lCellsPerColumn = 1;

            if (constraint == Constraint.FixedColumnCount)
            {
                // lCellsPerColumn is the row count, computed the same way as in
                // CalculateLayoutInputVertical.
                lCellsPerRow = constraintCount;
                lCellsPerColumn = Mathf.CeilToInt(rectChildren.Count / (float)lCellsPerRow - 0.001f);
            }

            // Each left corner is different => compute the point 0 and the step to place them at the right point (start at 0,0 (left corner) if startCorner is UpperLeft)
            if (startAxis == Axis.Horizontal)
            {
                // lPositionHorizontal holds the number of cells per run along the start axis
                // (columns for Horizontal, rows for Vertical) and is the divisor that splits a
                // child index into column and row. Spans clamp to the cells actually used: 1 child
                // in 2 columns spans 1 column, so alignment places one cell rather than two.
                lPositionHorizontal = lCellsPerRow;
                lCellSpanX = Mathf.Clamp(lCellsPerRow, 1, rectChildren.Count);
                lCellSpanY = Mathf.Clamp(lCellsPerColumn, 1, Mathf.CeilToInt(rectChildren.Count / (float)lPositionHorizontal));
            }
            else
            {
                // With Vertical fill the column span is the number of columns actually used, e.g.
                // 5 children over 3 rows give ceil(5 / 3) = 2.
                lPositionHorizontal = lCellsPerColumn;
                lCellSpanY = Mathf.Clamp(lCellsPerColumn, 1, rectChildren.Count);
                lCellSpanX = Mathf.Clamp(lCellsPerRow, 1, Mathf.CeilToInt(rectChildren.Count / (float)lPositionHorizontal));
            }

            // Compute the total width and height taken by tall the childrens
            Vector2 lRequiredSpace = new Vector2(
                columnWidth * lCellSpanX + (lCellSpanX - 1) * spacing.x,
                totalHeight + (lCellSpanY - 1) * spacing.y
            );

            // LayoutGroup.GetStartOffset places a block of that size inside the padded rect
            // according to childAlignment, giving the corner every cell is offset from.
            Vector2 lUseOffset = new Vector2(
                GetStartOffset(0, lRequiredSpace.x),
                GetStartOffset(1, lRequiredSpace.y)
            );

            for (int i = 0; i < rectChildren.Count; i++)
            {
                if (startAxis == Axis.Horizontal)
                {
                    // Horizontal fill: column = i % columns and row = i / columns, so child 3 of a
                    // 2-column grid lands in column 1, row 1.
                    lPositionVectical = i % lPositionHorizontal;
                    lPositionEndPoint = i / lPositionHorizontal;
                }
                else
                {
                    lPositionVectical = i / lPositionHorizontal;
                    lPositionEndPoint = i % lPositionHorizontal;
                }

                // Mirror the column or row index for right or bottom start corners, e.g. column 0
                // of a 2-column span becomes column 1.
                if (lStartCornerHorizontal == 1)
                    lPositionVectical = lCellSpanX - 1 - lPositionVectical;
                if (lStartCornerVertical == 1)
                    lPositionEndPoint = lCellSpanY - 1 - lPositionEndPoint;


                float lUseHeight = 0;

                // Adds the heights of the rows visually above this one; when rows are mirrored,
                // visual row j is fill row span - 1 - j, so with fill heights 40, 60, 20 and a
                // bottom start, fill row 0 sits at visual row 2 with 20 + 60 = 80 above it.
                for (int j = 0; j < lPositionEndPoint; j++)
                {
                    lUseHeight += heightByLine[lStartCornerVertical == 1 ? lCellSpanY - 1 - j : j];
                }

                // x advances by column width plus spacing per column (235 + 10 = 245 for column
                // 1); y adds one vertical spacing per row above, and the height is again the
                // child's preferred height.
                SetChildAlongAxis(rectChildren[i], 0, lUseOffset.x + (columnWidth + spacing[0]) * lPositionVectical, columnWidth);
                SetChildAlongAxis(rectChildren[i], 1, lUseOffset.y + lUseHeight + spacing[1] * lPositionEndPoint, LayoutUtility.GetPreferredHeight(rectChildren[i]));
            }
        }
    }
}
