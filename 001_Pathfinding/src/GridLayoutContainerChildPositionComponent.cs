/*
 * Gives a child an explicit column and row, which the grid layout container reads when it places
 * that child.
 */
using UnityEngine;

public class GridLayoutContainerChildPositionComponent : MonoBehaviour 
{
    public int column;
    public int row;
}
