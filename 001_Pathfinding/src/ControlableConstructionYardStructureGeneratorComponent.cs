/*
 * Builds a DelegatedConstructionYard and supplies its behaviour through four delegates: free-cell
 * check, adding work seconds, the construction cells graph and the facing direction at a position.
 * Each construction spot is mapped to a terrain grid cell, keeping the first spot per cell. Its
 * rotation is stored at the same index in a parallel array. Each delegate forwards to a protected
 * virtual On method that subclasses override; the base version adds work seconds to
 * CurrentConstructionSeconds without any limit.
 */
using System.Collections.Generic;

using UnityEngine;


public class ControlableConstructionYardStructureGeneratorComponent : StructureGeneratorComponent
{
	public Transform[] constructionSpots;
	/// <summary>
	/// When set, the spot transforms are rotated in place by the inverse of the yard rotation,
	/// cancelling the structure orientation.
	/// </summary>
	public bool constructionSpotsDontOrbit;

	public Cell[] ConstructionCells
	{
		get;
		set;
	}

	public Quaternion[] ConstructionCellsOrientation
	{
		get;
		set;
	}

	private CellsGraphs ConstructionCellsGraphs
	{
		get;
		set;
	}

	protected DelegatedConstructionYard DelegatedConstructionYard
	{
		get;
		private set;
	}

	public float CurrentConstructionSeconds
	{
		get;
		protected set;
	}

	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		DelegatedConstructionYard = new DelegatedConstructionYard(gameObject,orientation,  prebuildData);
		
		List<Cell> constructionCells = new List<Cell>();
		List<Quaternion> constructionCellsOrientation = new List<Quaternion>();

		if (constructionSpotsDontOrbit)
		{
			Quaternion inverseRotation = Quaternion.Inverse(DelegatedConstructionYard.Rotation);

			foreach (Transform spot in constructionSpots)
			{
				spot.localPosition = inverseRotation * spot.localPosition;
				spot.localRotation = inverseRotation * spot.localRotation;
			}
		}

		foreach(Transform spot in constructionSpots)
		{
			Cell constructionCell;
			// Spots outside the grid are skipped. A second spot in an already used cell is dropped
			// along with its rotation, which keeps both arrays aligned by index.
			if(GameRoot.Instance.TerrainGrid.GetCellAtPoint(spot.position, out constructionCell) && !constructionCells.Contains(constructionCell))
			{
				constructionCells.Add(constructionCell);
				constructionCellsOrientation.Add(spot.rotation);
			}
		}
	
		ConstructionCells = constructionCells.ToArray();
		ConstructionCellsOrientation = constructionCellsOrientation.ToArray();

		ConstructionCellsGraphs = new CellsGraphs(ConstructionCells, true);

		DelegatedConstructionYard.HasFreeCellsDelegate = HasFreeCells;
		DelegatedConstructionYard.AddWorkSecondsDelegate = AddConstructionSeconds;
		DelegatedConstructionYard.GetConstructionCellsDelegate = GetConstructionCells;
		DelegatedConstructionYard.GetConstructingDirectionAtDelegate = GetConstructingDirectionAt;

		return DelegatedConstructionYard;
	}

	public bool HasFreeCells()
	{
		return OnHasFreeCells();
	}

	protected virtual bool OnHasFreeCells()
	{
		// There are free cells while fewer cells are registered than exist. For example, with 3
		// cells and 2 registered this returns true.
		bool result = DelegatedConstructionYard.RegisteredCells.Count < ConstructionCells.Length;
		return result;
	}

	private bool AddConstructionSeconds(float seconds)
	{
		return OnAddConstructionSeconds(seconds);
	}

	protected virtual bool OnAddConstructionSeconds(float seconds)
	{
		CurrentConstructionSeconds += seconds;
		return true;
	}

	private CellsGraphs GetConstructionCells()
	{
		return OnGetConstructionCells();
	}
	
	protected virtual CellsGraphs OnGetConstructionCells()
	{
		return ConstructionCellsGraphs;
	}

	private Vector3 GetConstructingDirectionAt(Vector3 position)
	{
		return OnGetConstructingDirectionAt(position);
	}

	/// <summary>
	/// Inside a construction cell, the direction is that spot's forward. Otherwise it is the
	/// horizontal direction from the position toward the yard: Y is zeroed and the vector
	/// normalized, giving zero when the XZ coordinates coincide.
	/// </summary>
	protected virtual Vector3 OnGetConstructingDirectionAt(Vector3 position)
	{
		Cell cell;
		if (GameRoot.Instance.TerrainGrid.GetCellAtPoint(position, out cell))
		{
			int index = ConstructionCells.GetIndex(cell);
			if (index >= 0)
				return ConstructionCellsOrientation[index] * Vector3.forward;
		}

		return Vector3.Scale(new Vector3(1, 0, 1), DelegatedConstructionYard.Position - position).normalized;
	}
}
