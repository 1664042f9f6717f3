/*
 * Places a container's children on a grid of points spread over width by height. Children that
 * carry a GridLayoutContainerChildPositionComponent go to their own cell. Every other child fills
 * cells in order, starting at row 0, column 0, and moving along the columns before the next row.
 * This fill does not skip cells that explicit children already hold. Once rows*collumns cells are
 * used, any remaining children are not repositioned.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class GridLayoutContainerComponent : ContainerComponent
{
    public float width = 5.0f;
    public float height = 5.0f;
    public int collumns = 2;
    public int rows = 2;
    public float pivotVerticalLocalization = 0.0f;
    public float pivotHorizontalLocalization = 0.0f;

    protected override void OnUpdateChildrenPositions()
    {
        base.OnUpdateChildrenPositions();

        // The pivot fractions move the origin left and down. For example,
        // pivotHorizontalLocalization 0.5 with width 5 starts the grid 2.5 units left of the
        // transform.
        Vector3 startPosition = transform.position;
        startPosition.x -= width * pivotHorizontalLocalization;
        startPosition.y -= height * pivotVerticalLocalization;

        IControl[] children = GetChildren();
        // Dividing by count+1 keeps points off the edges. For example, width 5 with 2 columns
        // gives a step of about 1.67, so the points sit at 1.67 and 3.33 from the start.
        float columnWidth = width / (collumns + 1);
        float rowHeight = height / (rows + 1);

        List<IControl> restChildren = new List<IControl>(children.Length);
        for (int i = 0; i < children.Length; i++)
        {
            IControl child = children[i];
            // Children that are not MonoBehaviours cannot carry a position component, so they
            // always take an automatic cell.
            MonoBehaviour childMonoBehaviour = child as MonoBehaviour;

            if (childMonoBehaviour != null)
            {
                GridLayoutContainerChildPositionComponent childPosition = childMonoBehaviour.GetComponent<GridLayoutContainerChildPositionComponent>();
                if (childPosition != null)
                {
                    // The explicit column and row are used without bounds checks, so a value of
                    // collumns or more puts the child past width. Row numbers increase upward in
                    // world y, and each child's RelativePosition is added as an extra offset.
                    child.SetRealPosition(startPosition + child.RelativePosition + new Vector3(columnWidth * (childPosition.column + 1), rowHeight * (childPosition.row + 1)));
                    continue;
                }
            }

            restChildren.Add(child);

        }

        int j = 0;
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < collumns; c++)
            {
                // Returns once every automatic child has a cell.
                if (j >= restChildren.Count)
                    return;

                IControl child = restChildren[j];
                child.SetRealPosition(startPosition + child.RelativePosition + new Vector3(columnWidth * (c + 1), rowHeight * (r + 1)));
                j++;
            }
        }


    }
}
