/*
 * Ties the terrain, placement and movement grids together so world points resolve to cells, and
 * structures are checked, spawned and removed in step across all three. Point-based queries map
 * the point to a cell through the terrain grid and return false when no cell exists there;
 * cell-based queries go to the movement grid. Placing a structure instantiates its prefab,
 * registers it with the placement grid, blocks or tags movement cells and adds it to the game-wide
 * collection. Removal undoes the grid and collection steps, and is also triggered by the
 * StructureDestroyed message subscribed in the constructor.
 */
using UnityEngine;

public class GridSystem
{
	public GridSystem(TerrainGrid terrainGrid, PlacementGrid placementGrid, MovementGrid movementGrid)
	{
		this.terrainGrid = terrainGrid;
		this.placementGrid = placementGrid;
		this.movementGrid = movementGrid;

		Messenger.AddListener<StructureDestroyedMessage>(MessangerMessage.StructureDestroyed, StructureDestroyed);
	}

	private void StructureDestroyed(StructureDestroyedMessage message)
	{
		RemoveStructure(message.Structure);
	}

	private TerrainGrid terrainGrid;
	private PlacementGrid placementGrid;
	private MovementGrid movementGrid;

	public bool IsWalkable(Vector3 point)
	{
		Cell cell;
		bool cellExists = terrainGrid.GetCellAtPoint(point, out cell);
		if (!cellExists)
		{
			return false;
		}

		return IsWalkable(cell);
	}

	public bool IsWalkable(Vector3 point, uint tagMask)
	{
		Cell cell;
		bool cellExists = terrainGrid.GetCellAtPoint(point, out cell);
		if (!cellExists)
		{
			return false;
		}

		return IsWalkable(cell, tagMask);
	}

	public bool IsWalkable(Cell cell)
	{
		return movementGrid.IsWalkable(cell);
	}

	public bool IsWalkable(Cell cell, uint tagMask)
	{
		return movementGrid.IsWalkable(cell, tagMask);
	}

	public bool IsConnected(Cell cellA, Cell cellB)
	{
		return movementGrid.IsConnected(cellA, cellB);
	}

	public bool IsConnectedAndWalkableTag(Vector3 ptA, Vector3 ptB, uint tagMask)
	{
		Cell cellA;
		bool foundCellA = terrainGrid.GetCellAtPoint(ptA, out cellA);
		if (!foundCellA)
		{
			return false;
		}

		Cell cellB;
		bool foundCellB = terrainGrid.GetCellAtPoint(ptB, out cellB);
		if (!foundCellB)
		{
			return false;
		}

		return IsConnectedAndWalkableTag(cellA, cellB, tagMask);
	}

	public bool IsConnectedAndWalkableTag(Cell cellA, Cell cellB, uint tagMask)
	{
		return movementGrid.IsConnectedAndWalkableTag(cellA, cellB, tagMask);
	}

	public bool IsPlacementValid(IStructurePrebuildData structureData, Cell cell, StructureOrientation structureOrientation)
	{
		bool placementValid;
		var validityMask = CreateOnTerrainValidityMaskForStructure(structureData, cell, structureOrientation, out placementValid);

		return placementValid;
	}

	public ValidityMask CreateOnTerrainValidityMaskForStructure(IStructurePrebuildData prebuildData, Cell cell, StructureOrientation structureOrientation, out bool placementValid)
	{
		// Two masks are compared. The expected one is the rotated footprint plus its margin marked
		// Valid. The actual one is the same footprint after terrain overflow/underflow limits,
		// margin terrain and existing placements are applied. Placement is valid only when Compare
		// reports them equal.
		placementValid = true;

		// transform mask depending on structure orientation
		var basePlacementMask = ValidityMaskUtils.RotateValidityMask(prebuildData.BasePlacementMask, structureOrientation);

		// their margin mask
		var placementMarginMask = basePlacementMask.Copy();
		placementMarginMask.AddMargin(prebuildData.PlacementMargin, true, true, CellState.Valid);

		// the mask of the structure on terrain (ie we would only place one structure at times so we won't use
		// margins for other structures)
		var validityMask = basePlacementMask.Copy();

		// Create proper mask relative to the grid
		terrainGrid.IncludeTerrainInValidityMask(validityMask, cell, prebuildData.MaxOverflow, prebuildData.MaxUnderflow, true, true);

		// Update base margin section with terrain 
		validityMask.AddMargin(prebuildData.PlacementMargin, true, true, CellState.Valid);
		terrainGrid.IncludeTerrainInValidityMask(validityMask, cell, true, true);

		placementGrid.IncludePlacementInValidityMask(cell, validityMask);

		placementValid = placementMarginMask.Compare(validityMask);
		return validityMask;
	}

	public IStructure PlaceStructure(IStructurePrebuildData prebuildData, Cell cell, StructureOrientation structureOrientation)
	{
		var rotation = StructureUtils.StructureOrientationToRoatation(structureOrientation);

		// Tilts the orientation so the structure's up axis follows the cell's terrain normal.
		if (prebuildData.AllignToTerrain)
		{
			var normal = terrainGrid.GetCellNormal(cell);
			var normalRotation = Quaternion.FromToRotation(Vector3.up, normal);
			rotation = normalRotation * rotation;
		}

		// Each component of axis is uniform in [-1,1], so each Euler angle is jittered by up to
		// half of RandomOrientation either way. RandomOrientation (0,30,0) gives a yaw offset
		// between -15 and 15 degrees.
		var axis = new Vector3(Random.value, Random.value, Random.value) * 2 - Vector3.one;
		rotation = Quaternion.Euler(Vector3.Scale(prebuildData.RandomOrientation * 0.5f, axis)) * rotation;

		// A single random factor is applied to all three axes.
		float scale = Random.Range(prebuildData.MinScale, prebuildData.MaxScale);

		return PlaceStructure(prebuildData, cell, structureOrientation, rotation, Vector3.one*scale);
	}

	public IStructure PlaceStructure(IStructurePrebuildData prebuildData, Cell cell, StructureOrientation structureOrientation, Quaternion orientation, Vector3 scale)
	{
		Vector3 worldPosition;
		// Returns null without instantiating anything when the cell has no centre point.
		if (!terrainGrid.GetCellCenterPoint(cell, out worldPosition))
		{
			Debug.LogError("Wrong structure placement, no available cell at this point.");
			return null;
		}
        var gameObject = Object.Instantiate(prebuildData.Prefab, worldPosition, orientation) as GameObject;
        gameObject.transform.localScale = scale;

		var structureGeneratorComponent = gameObject.GetComponent<StructureGeneratorComponent>();
		IStructure structureData;
        // A StructureGeneratorComponent on the prefab supplies its own structure data; otherwise a
        // plain Structure is built.
        if (structureGeneratorComponent != null)
        {
			structureData = structureGeneratorComponent.GenerateStructureData(gameObject, structureOrientation, prebuildData);
        }
        else
        {
            structureData = new Structure(gameObject, structureOrientation, prebuildData);
        }
        var structureComponent = gameObject.AddComponent<StructureComponent>();
		structureComponent.SetStructureOnce(structureData);

		placementGrid.AddStructure(structureData, cell);
		// movementGrid.SetWalkability throws for a structure that does not report itself placed.
		movementGrid.SetWalkability(structureData);

		GameRoot.Instance.StructuresCollection.AddStructure(structureData);

		return structureData;
	}

	public void RemoveStructure(IStructure structure)
	{
		// A structure that does not report itself placed is left untouched.
		if (structure.IsPlaced)
		{
			movementGrid.ReleaseWalkability(structure);
			placementGrid.RemoveStructure(structure);

			GameRoot.Instance.StructuresCollection.RemoveStructure(structure);
		}
	}

	public IStructure GetStructureAt(Cell cell)
	{
		return placementGrid.GetStructureAt(cell);
	}
}
