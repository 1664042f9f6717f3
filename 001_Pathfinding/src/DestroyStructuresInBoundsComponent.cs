/*
 * Runs once in Awake and removes placed structures from the terrain cells under a box centred on
 * this object, sized by boundsSize and drawn as a magenta wire cube in the editor. The x and z
 * cell ranges come from the box's edge points. Cells whose centre height lies outside the box's
 * vertical extent are skipped. Mode chooses the filter: DestroySpecified removes structures whose
 * prefab is listed, and PreservSpecified removes all the others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DestroyStructuresInBoundsComponent : MonoBehaviour 
{
	public enum Mode
	{
		DestroySpecified,
		PreservSpecified,
	}

	public GameObject[] specifiedPrefabs;

	public Vector3 boundsSize = Vector3.one;

	public Mode mode = Mode.PreservSpecified;

	//============================
	// Messages
	//============================
	
	void Awake()
	{
		Perform();
    }


	//============================
	// Methods
	//============================
	
	private void Perform()
	{
		var position = transform.position;
		var boundsMax = position.y + boundsSize.y * 0.5f;
		var boundsMin = position.y - boundsSize.y * 0.5f;

		var grid = GameRoot.Instance.TerrainGrid;

		// The four edge points are sampled on the box's centre lines, and only their x or z cell
		// index is used, giving an inclusive rectangle of cells to scan.
		var miniX = grid.GetCellAtPointUnsafe(new Vector3(position.x - boundsSize.x * 0.5f, position.y, position.z)); 
		var maxX = grid.GetCellAtPointUnsafe(new Vector3(position.x + boundsSize.x * 0.5f, position.y, position.z)); 
		var maxZ = grid.GetCellAtPointUnsafe(new Vector3(position.x, position.y, position.z + boundsSize.z * 0.5f));
		var miniZ = grid.GetCellAtPointUnsafe(new Vector3(position.x, position.y, position.z - boundsSize.z * 0.5f));

		var psm = GameRoot.Instance.PlacementGrid;

		var structuresToDestroy = new HashSet<IStructure>();

		for (var x = miniX.x; x <= maxX.x; x++)
		{
			for (var z = miniZ.z; z <= maxZ.z; z++)
			{
				var cell = new Cell(x, z);

				// Edge cells near the grid border can lie outside the grid, so each cell is
				// checked before it is used.
				if (! grid.IsCellValid(cell))
					continue;
				
				var cellPosision = grid.GetCellCenterPointUnsafe(cell);

				if (cellPosision.y > boundsMax || cellPosision.y < boundsMin)
					continue;
				
				var structure = psm.GetStructureAt(cell);

				if (structure == null)
					continue;
				
				var isInSpecifiedList = specifiedPrefabs.Contains(structure.PrebuildData.Prefab);

				switch (mode)
				{
					case Mode.DestroySpecified:
						if (isInSpecifiedList)
							structuresToDestroy.Add(structure);
						break;

					case Mode.PreservSpecified:
						if (! isInSpecifiedList)
							structuresToDestroy.Add(structure);
						break;
				}
			}
		}

		// Structures are gathered in a set, so one that spans several cells is destroyed only
		// once, after the whole scan has finished.
		foreach (var s in structuresToDestroy)
			s.Destroy();
	}

		
	//============================
	// Unity Editor
	//============================

	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position, boundsSize);
	}
}
