using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Tile grid for arranging up tile-collection
    /// This grid will take up available width
    /// </summary>
    public class JCTileGridControl : Panel
    {
        public JCTileGridControl()
        {
               
        }

        /// <summary>
        /// Packs children into a grid of 50-pixel cells, placing each at the first free spot
        /// scanning rows top-down and columns left to right. ArrangeOverride repeats the same
        /// packing, so the two must stay identical.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            int iPad = 50;
            Size desiredSize = new Size();
            List<bool[]> bColmuns = new List<bool[]>();
            // Column count truncates: a width of 420 gives 8 columns and leaves 20 pixels unused.
            int iNumOfCols = 0;
            if (double.IsInfinity(constraint.Width))
            {
                // Unbounded width: make room for every child side by side.
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(constraint);
                    iNumOfCols += (int)child.DesiredSize.Width / iPad;
                }
            }
            else
                iNumOfCols = (int)constraint.Width / iPad;

            UIElementCollection children = InternalChildren;

            //Create empty matrix to represent entire tile-grid
            bColmuns.Add(new bool[iNumOfCols]);

            //Loop through all child controls to insert into tile grid
            for (int i = 0; i < children.Count; i++)
            {
                // Children are measured with the full constraint; their desired size decides the
                // cell span.
                children[i].Measure(constraint);

                // Spans truncate, so a 120x80 child takes 2x1 cells, and anything under 50 in
                // either dimension takes 0.
                int iWidth = (int)children[i].DesiredSize.Width / iPad;
                int iHeight = (int)children[i].DesiredSize.Height / iPad;

                bool bFitInSlot = false;
                int iRowTopHand = 0;
                while (true)
                {
                    //Logically speaking any row before this shouldn't work.
                    if (iWidth > iNumOfCols || iWidth == 0 || iHeight == 0)
                        break;

                    for (int j = 0; j < iNumOfCols; j++)
                    {
                        //Verify if we are using an empty row which we have not created - create
                        if (iRowTopHand >= bColmuns.Count)
                            bColmuns.Add(new bool[iNumOfCols]);

                        //Is this cell in grid taken, skip if yes
                        if (!bColmuns[iRowTopHand][j])
                        {
                            //Is the child width and height lower than space between this cell and ceiling (size of matrix)
                            while (iRowTopHand + iHeight > bColmuns.Count)
                                bColmuns.Add(new bool[iNumOfCols]);

                            if (j + iWidth <= iNumOfCols)
                            {
                                bFitInSlot = true;
                                for (int k = 0; k < iHeight; k++)
                                {
                                    for (int l = 0; l < iWidth; l++)
                                    {
                                        if (bColmuns[iRowTopHand + k][j + l])
                                        {
                                            //If there is a cell occpuied - jump our column index further on in the column counter
                                            bFitInSlot = false;
                                            // On a collision jump past the occupied cell; the
                                            // loop's own increment adds one more.
                                            j += l;
                                            break;
                                        }
                                    }

                                    if (!bFitInSlot)
                                        break;
                                }

                                if (bFitInSlot)
                                {
                                    for (int k = 0; k < iHeight; k++)
                                    {
                                        for (int l = 0; l < iWidth; l++)
                                        {
                                            bColmuns[iRowTopHand + k][j + l] = true;
                                        }
                                    }
                                }
                            }
                        }

                        if (bFitInSlot)
                            break;
                    }

                    if (bFitInSlot)
                        break;

                    // No column in this row fits, so try the next row down; new rows are added as
                    // needed.
                    iRowTopHand++;
                }
            }

            desiredSize.Width = double.IsInfinity(constraint.Width) ? iNumOfCols * iPad : constraint.Width;
            // Height is every row touched, including rows grown for tall children, times 50; an
            // empty panel still reports one row.
            desiredSize.Height = bColmuns.Count * iPad;
 
            return desiredSize;
        }

        /// <summary>
        /// Must pack children in the same order and with the same rules as MeasureOverride so
        /// positions match the measured height.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            int iPad = 50;
            List<bool[]> bColmuns = new List<bool[]>();
            int iNumOfCols = (int)arrangeBounds.Width / iPad;

            UIElementCollection children = InternalChildren;

            //Create empty matrix to represent entire tile-grid
            bColmuns.Add(new bool[iNumOfCols]);

            //Loop through all child controls to insert into tile grid
            for (int i = 0; i < children.Count; i++)
            {
                // Uses DesiredSize from the last measure, so the spans match the measure pass.
                int iWidth =(int)children[i].DesiredSize.Width / iPad;
                int iHeight = (int)children[i].DesiredSize.Height / iPad;

                bool bFitInSlot = false;
                int iRowTopHand = 0;
                while (true)
                {
                    //Logically speaking any row before this shouldn't work.
                    if (iWidth > iNumOfCols || iWidth == 0 || iHeight == 0)
                        break;

                    for(int j = 0; j < iNumOfCols; j++)
                    {
                        //Verify if we are using an empty row which we have not created - create
                        if (iRowTopHand >= bColmuns.Count)
                            bColmuns.Add(new bool[iNumOfCols]);

                        //Is this cell in grid taken, skip if yes
                        if (!bColmuns[iRowTopHand][j])
                        {
                            //Is the child width and height lower than space between this cell and ceiling (size of matrix)
                            while (iRowTopHand + iHeight > bColmuns.Count)
                                bColmuns.Add(new bool[iNumOfCols]);

                            if (j + iWidth <= iNumOfCols)
                            {
                                bFitInSlot = true; 
                                for (int k = 0; k < iHeight; k++)
                                {
                                    for (int l = 0; l < iWidth; l++)
                                    {
                                        if (bColmuns[iRowTopHand + k][j + l])
                                        {
                                            //If there is a cell occpuied - jump our column index further on in the column counter
                                            bFitInSlot = false;
                                            j += l;
                                            break;
                                        }
                                    }

                                    if (!bFitInSlot)
                                        break;
                                }

                                if (bFitInSlot)
                                {
                                    for (int k = 0; k < iHeight; k++)
                                    {
                                        for (int l = 0; l < iWidth; l++)
                                        {
                                            bColmuns[iRowTopHand + k][j + l] = true;
                                        }
                                    }

                                    //Place control in grid
                                    children[i].Arrange(new Rect(j * iPad, iRowTopHand * iPad, iWidth * iPad, iHeight * iPad));
                                }
                            }
                        }

                        if (bFitInSlot)
                            break;
                    }

                    if (bFitInSlot)
                        break;

                    iRowTopHand++;
                }
            }

            // The returned height is rows times 50 rather than the height offered by the parent.
            arrangeBounds.Height = bColmuns.Count * iPad;
            return arrangeBounds;
        }
    }
}
