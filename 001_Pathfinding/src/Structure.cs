/*
 * Models a building on the cell grid. At construction it rotates the prebuild masks by the given
 * orientation and derives a walkable mask from them. SetPlacementData records the anchor cell, the
 * occupied cells, the ring of cells around the footprint and a graph of that ring.
 * ClearPlacementData resets these, and subclasses extend both steps through virtual hooks.
 * Demolish uses an optional executor and otherwise falls back to Destroy, which destroys the
 * GameObject.
 */
using System;
using UnityEngine;

public class Structure : Destroyable, IStructure
{
	public event EventHandler<ValueChangedEventArgs<int>> LevelChanged;

	public string Name { get; protected set; }
	public IStructurePrebuildData PrebuildData { get; protected set; }
	public GameObject GameObject { get; protected set; }

	public Cell Cell { get; protected set; }
	public StructureOrientation StructureOrientation { get; protected set; }

	public ValidityMask PlacementMask { get; protected set; }
	public ValidityMask UnwalkableMask { get; protected set; }
	public ValidityMask WalkableMask { get; protected set; }
	public ValidityMask PlacementMaskWithMargin { get; protected set; }
	
	public Cell[] CellsAroundPlacementMask { get; protected set; }
	public CellsGraphs CellsAroundPlacementMaskGraph { get; protected set; }

	public IOrdersMenuModelProvider OrdersMenuModelProvider { get; protected set; }
	
	//Placement
	public bool IsPlaced { get; protected set; }
	public Cell[] OccupiedCells { get; protected set; }


	public Transform Transform { get { return transform; } }
	public Vector3 Position { get { return transform.position; } }
	public Quaternion Rotation { get { return transform.rotation; } }


	#region level

	protected int level = 0;

	public int Level
	{
		get
		{
			return level;
		}
		set
		{
			// Assigning the current value does nothing, so LevelChanged fires only on a real
			// change.
			if(value == level)
				return;

			level = value;
			if(LevelChanged != null) LevelChanged(this, new ValueChangedEventArgs<int>(level));
		}
	}

	#endregion

	#region demolishion

	/// <summary>
	/// When set, Demolish calls this instead of Destroy.
	/// </summary>
	public Action DemolishionExecutor { get; set; }

	#endregion


	private Transform transform;

	public Structure(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		Name = prebuildData.Name;

		transform = gameObject.transform;
		GameObject = gameObject;
		this.StructureOrientation = orientation;
		PrebuildData = prebuildData;

		// Each base mask is rotated here once, by the orientation given to the constructor.
		PlacementMask = ValidityMaskUtils.RotateValidityMask(prebuildData.BasePlacementMask, orientation);
		UnwalkableMask = ValidityMaskUtils.RotateValidityMask(prebuildData.BaseUnwalkableMask, orientation);
		PlacementMaskWithMargin = ValidityMaskUtils.RotateValidityMask(prebuildData.BasePlacementMaskWithMargin, orientation);

		// With no unwalkable cells the walkable mask matches the placement mask; otherwise
		// GenerateWalkableMask combines the placement and unwalkable masks.
		if(UnwalkableMask.IsEmpty())
		{
			//Walkable is the same as placement
			WalkableMask = PlacementMask.Copy();
		}
		else
		{
			WalkableMask = ValidityMaskUtils.GenerateWalkableMask(PlacementMask, UnwalkableMask);
		}

		DestroyableObjectComponent.AddToTarget(GameObject, this);
	}


	//Plement data
	public void SetPlacementData( Cell cell)
	{
		OnSetPlacementData(cell);
	}


	protected virtual void OnSetPlacementData( Cell cell)
	{
		this.Cell = cell;
		IsPlaced = true;

		// Occupied cells come from the margin mask, so they include the margin, while the
		// surrounding ring below is taken from the plain placement mask.
		OccupiedCells = CalculateOccupiedCells(cell); //Redundant in some cases but we need it for fast access
		CellsAroundPlacementMask = PlacementMask.GetCellsAround(cell, CellState.Valid);
		CellsAroundPlacementMaskGraph = new CellsGraphs(CellsAroundPlacementMask, false);
	}

	public void ClearPlacementData()
	{
		OnClearPlacementData();
	}


	protected virtual void OnClearPlacementData()
	{
		IsPlaced = false;

		// Clearing leaves a sentinel cell of (int.MinValue, int.MinValue) and empty arrays rather
		// than null; only the graph becomes null.
		this.Cell = new Cell(int.MinValue, int.MinValue);
		OccupiedCells = new Cell[0];
		CellsAroundPlacementMask = new Cell[0];
		CellsAroundPlacementMaskGraph = null;
	}

	public Cell[] CalculateOccupiedCells(Cell cell)
	{
		// Converts the Valid cells of the margin mask into grid cells relative to the given
		// anchor, whether or not the structure is placed.
		return PlacementMaskWithMargin.ToRealCellArray(cell, CellState.Valid);
	}


	/// <summary>
	/// Subclasses override the OnUpdate and OnFixedUpdate hooks, not these entry points.
	/// </summary>
	public void Update( float dTime )
	{
		OnUpdate( dTime );
	}

	public void FixedUpdate( float dTime )
	{
		OnFixedUpdate( dTime );
	}

	public virtual void OnUpdate( float dTime ) { }
	public virtual void OnFixedUpdate( float dTime ) { }

	protected override void OnDestroy()
	{
		//Use unity
		GameObject.Destroy( GameObject );
	}

	#region IDemolitionable

	public void Demolish()
	{
		OnDemolish();
	}

	protected virtual void OnDemolish()
	{
		if ( DemolishionExecutor != null )
		{
			DemolishionExecutor();
		}
		else
		{
			Destroy();
		}
	}

	#endregion
}
