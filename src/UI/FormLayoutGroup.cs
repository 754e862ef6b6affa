/*
 * Lays out UI children in a two-column grid as a LayoutGroup driven by Unity's layout system. The
 * input passes report one fixed width and a height derived from the row count, and the set passes
 * then size and place the children. Children take cells in index order, row by row when startAxis
 * is Horizontal or column by column when it is Vertical. startCorner mirrors the grid so that
 * filling can begin from any corner.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Two-column form layout. Children in the first column are labels (labelWidth wide) and children
    /// in the second column are items (itemWidth wide). Every row is cellHeight tall.
    /// </summary>
    public class FormLayoutGroup : LayoutGroup
    {
        const int COLUMN_COUNT = 2;

        public enum Corner
        {
            UpperLeft = 0,
            UpperRight,
            LowerLeft,
            LowerRight
        }
        public enum Axis
        {
            Horizontal = 0,
            Vertical,
        }

        [SerializeField]
        protected Corner m_StartCorner = Corner.UpperLeft;
        
        [SerializeField]
        protected Axis m_StartAxis = Axis.Horizontal;
        
        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;
        
        [SerializeField]
        protected float m_CellHeight = 100;
        
        [SerializeField]
        protected float m_LabelWidth = 100;
        
        [SerializeField]
        protected float m_ItemWidth = 100;

        protected FormLayoutGroup()
        {
        }
        
        /// <summary>
        /// SetProperty stores the value and marks the layout for rebuild when the value changes.
        /// </summary>
        public Corner startCorner
        {
            get { return m_StartCorner; }
            set { SetProperty(ref m_StartCorner, value); }
        }
        
        public Axis startAxis
        {
            get { return m_StartAxis; }
            set { SetProperty(ref m_StartAxis, value); }
        }
        
        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { SetProperty(ref m_Spacing, value); }
        }
        
        public float cellHeight
        {
            get { return m_CellHeight; }
            set { SetProperty(ref m_CellHeight, value); }
        }
        
        public float labelWidth
        {
            get { return m_LabelWidth; }
            set { SetProperty(ref m_LabelWidth, value); }
        }
        
        public float itemWidth
        {
            get { return m_ItemWidth; }
            set { SetProperty(ref m_ItemWidth, value); }
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            // Minimum and preferred width are the same fixed value, and flexible width is -1:
            // horizontal padding 20, label 100, item 100 and spacing 5 give 225.
            SetLayoutInputForAxis(padding.horizontal + labelWidth + itemWidth + spacing.x, padding.horizontal + labelWidth + itemWidth + spacing.x, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            // The 0.001 offset keeps whole quotients from rounding up: 4 children give ceil(1.999)
            // = 2 rows, and 5 give ceil(2.499) = 3.
            int rowCount = Mathf.CeilToInt(rectChildren.Count / (float)COLUMN_COUNT - 0.001f);

            // For 3 rows, cell height 100, spacing 10 and vertical padding 20, the height is 20 +
            // 110 * 3 - 10 = 340.
            float total = padding.vertical + (cellHeight + spacing.y) * rowCount - spacing.y;
            SetLayoutInputForAxis(total, total, -1, 1);
        }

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
            if (axis == 0)
            {
                // Process the children horizontally
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform rect = rectChildren[i];
                    // Registering the driven properties with the tracker keeps them under this
                    // group's control rather than editable by hand.
                    m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
                    
                    rect.anchorMin = Vector2.up;
                    rect.anchorMax = Vector2.up;
                    // Even indices get the label width and odd ones the item width, whatever the
                    // start axis is.
                    rect.sizeDelta = new Vector2((i & 1) == 0 ? labelWidth : itemWidth, cellHeight);
                }
                return;
            }

            // Process the children vertically

            //get rows
            int rowCount = Mathf.CeilToInt(rectChildren.Count / (float)COLUMN_COUNT - 0.001f);

            // The corner index splits into a column flag and a row flag: UpperLeft 0 gives (0, 0),
            // UpperRight (1, 0), LowerLeft (0, 1) and LowerRight (1, 1).
            int cornerX = (int)startCorner % 2;
            int cornerY = (int)startCorner / 2;

            // How many cells per axis
            int cellsPerMainAxis, actualCellCountX, actualCellCountY;
            if (startAxis == Axis.Horizontal)
            {
                cellsPerMainAxis = COLUMN_COUNT;
                actualCellCountX = Mathf.Clamp(COLUMN_COUNT, 1, rectChildren.Count);
                actualCellCountY = Mathf.Clamp(rowCount, 1, Mathf.CeilToInt(rectChildren.Count / (float)cellsPerMainAxis));
            }
            else
            {
                // In Vertical mode the main axis runs down a column, so each column holds rowCount
                // children: 5 children put 3 in the first column and 2 in the second.
                cellsPerMainAxis = rowCount;
                actualCellCountY = Mathf.Clamp(rowCount, 1, rectChildren.Count);
                actualCellCountX = Mathf.Clamp(COLUMN_COUNT, 1, Mathf.CeilToInt(rectChildren.Count / (float)cellsPerMainAxis));
            }

            // A single column, as with one child, shrinks the required width to the label width
            // alone.
            Vector2 requiredSpace = new Vector2(
                (actualCellCountX > 1 ? labelWidth + itemWidth : labelWidth) + (actualCellCountX - 1) * spacing.x,
                actualCellCountY * (cellHeight + spacing.y) - spacing.y
            );
            Vector2 startOffset = new Vector2(
                GetStartOffset(0, requiredSpace.x),
                GetStartOffset(1, requiredSpace.y)
            );

            for (int i = 0; i < rectChildren.Count; i++)
            {
                int positionX;
                int positionY;
                if (startAxis == Axis.Horizontal)
                {
                    positionX = i % cellsPerMainAxis;
                    positionY = i / cellsPerMainAxis;
                }
                else
                {
                    positionX = i / cellsPerMainAxis;
                    positionY = i % cellsPerMainAxis;
                }

                // Label status comes from the column before mirroring, so the first filled column
                // always holds labels.
                bool isLabel = positionX == 0;

                // Mirroring swaps the sides: with label 100, item 150 and spacing 5 on a
                // right-hand corner, items sit at 0 and labels at 150 + 5 = 155.
                if (cornerX == 1)
                {
                    positionX = actualCellCountX - 1 - positionX;
                }
                if (cornerY == 1)
                {
                    positionY = actualCellCountY - 1 - positionY;
                }

                // The second column starts one first-column width plus spacing.x past the start.
                // For example, label 100 and spacing 5 put items 105 past the
                // start.
                SetChildAlongAxis(rectChildren[i], 0, startOffset.x + (positionX == 0 ? 0 : (isLabel ? itemWidth : labelWidth) + spacing.x), isLabel ? labelWidth : itemWidth);
                // Rows step by cellHeight plus spacing.y, so row 2 with height 100 and spacing 10
                // starts 220 past the start offset.
                SetChildAlongAxis(rectChildren[i], 1, startOffset.y + (cellHeight + spacing.y) * positionY, cellHeight);
            }
        }
    }
}
