/*
 * Draws a validity mask as a grid of sticker objects parented under this transform.
 * SetValidityMask stores the mask. RebuildValidityObjects destroys the current children and spawns
 * one valid or invalid sticker per cell. OnDisable clears the children again. The Obsolete
 * attribute with error set to true makes any reference to this type a compile error.
 */
using UnityEngine;
using System;

[Obsolete("Use ValidityMaskGrid instead", true)]
public class ValidityMaskObjectComponent : MonoBehaviour 
{
	public GameObject ValidCellSticker;
	public GameObject InvalidCellSticker;
	
	public float cellSize = 1;

	private ValidityMask validityMask;
	
	private Transform Transform
	{
		get;
		set;
	}
	
	#region Event handlers
	
	private void Awake()
	{
		Transform = transform;
	}
	
	#endregion
	
	public void SetValidityMask(ValidityMask validityMask)
	{
		this.validityMask = validityMask;
	}
	
	public void RebuildValidityObjects()
	{
		// Old stickers are removed first, so a null mask leaves no stickers at all.
		ObjectUtils.DestroyChildren(Transform);
		
		if (validityMask == null)
			return;
		
		Vector3 pivotPointOffset = new Vector3(validityMask.localPivotCell.x * cellSize, 0, validityMask.localPivotCell.z * cellSize);
		// Shifting by the pivot cell puts that cell on this transform's position: with cellSize 1
		// and pivot cell x 2, z 1, cell (2,1) lands on it and cell (0,0) sits at -2 on x and -1 on
		// z from it.
		Vector3 baseTransform = Transform.position - pivotPointOffset;
		
		CellState[,] mask = validityMask.mask;
		
		for (int cz = 0; cz < mask.GetLength(1); cz++)
		{
			for (int cx = 0; cx < mask.GetLength(0); cx++)
			{
				GameObject newSticker = null;
				
				if (mask[cx, cz] == CellState.Invalid)
					newSticker = Instantiate
					(
						InvalidCellSticker, 
						baseTransform + new Vector3(cx * cellSize, 0, cz * cellSize), 
						Quaternion.identity
					)as GameObject;
				
				if (mask[cx, cz] == CellState.Valid)
					newSticker = Instantiate
					(
						ValidCellSticker, 
						baseTransform + new Vector3(cx * cellSize, 0, cz * cellSize), 
						Quaternion.identity
					)as GameObject;
				
				// Cells in any state other than Valid or Invalid get no sticker; new stickers copy
				// this object's active state.
				if (newSticker != null)
				{
					newSticker.transform.parent = this.transform;
					newSticker.SetActiveRecursively(gameObject.active);
				}
			}
		}
	}
	
	#region Event handlers
	
	private void OnDisable()
	{
		if (!this.transform)
			throw new NullReferenceException("Transform");
		
		ObjectUtils.DestroyChildren(Transform);
	}
	
	#endregion
}
