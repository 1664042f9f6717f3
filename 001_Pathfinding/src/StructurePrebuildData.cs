/*
 * Builds the settings for one structure type and extracts its base placement, unwalkable and
 * margin masks from child meshes of the prefab. The short constructor takes every setting except
 * the prefab and ghost prefab from the global config and uses the prefab's name as Name. The long
 * constructor stores the values and then runs the mask extraction. That extraction needs the cell
 * size and both unwalkable flags, but only the margin is kept as a property.
 */
using UnityEngine;

public class StructurePrebuildData : IStructurePrebuildData
{
	public string Name { get; protected set; }

	public GameObject Prefab { get; protected set; }

	public float MaxOverflow { get; protected set; }
	public float MaxUnderflow { get; protected set; }

	public ValidityMask BasePlacementMask { get; protected set; }
	public ValidityMask BaseUnwalkableMask { get; protected set; }
	public ValidityMask BasePlacementMaskWithMargin { get; protected set; }

	public int PlacementMargin { get; protected set; }

	public bool AllignToTerrain { get; protected set; }
	public Vector3 RandomOrientation { get; protected set; }

	public float MinScale { get; protected set; }
	public float MaxScale { get; protected set; }

	public bool CanBePlacedOutsideRange { get; protected set; }
	public uint PathfindingTag { get; protected set; }

	public GameObject GhostPrefab { get; protected set; }


	public StructurePrebuildData( GameObject prefab, GameObject ghostPrefab)
		: this( prefab.name,
		prefab,
		GameRoot.Instance.Config.CellSize,
		GameRoot.Instance.Config.StructureMaxOverflow,
		GameRoot.Instance.Config.StructureMaxUnderflow,
		GameRoot.Instance.Config.StructureMargin,
		GameRoot.Instance.Config.StructureUnwalkableMask,
		GameRoot.Instance.Config.StructureReverseUnwalkableMask,
		GameRoot.Instance.Config.StructureAlignToTerrain,
		GameRoot.Instance.Config.StructureRandomOrientation,
		GameRoot.Instance.Config.StructureMinScale,
		GameRoot.Instance.Config.StructureMaxScale,
		GameRoot.Instance.Config.StructureCanBePlacedOutsideRange,
		GameRoot.Instance.Config.StructurePathfindingTag,
		ghostPrefab )
	{

	}

	public StructurePrebuildData( string name,
		GameObject prefab, 
		float cellSize,
		float maxOverflow, 
		float maxUnderflow, 
		int placementMargin, 
		bool unwalkableMask, 
		bool reverseUnwalkableMask,
		bool allignToTerrain, 
		Vector3 randomOrientation, 
		float minScale,
		float maxScale,
		bool canBePlacedOutsideRange,
		uint pathfindingTag,
		GameObject ghostPrefab )
	{
		Name = name;

		Prefab = prefab;
		MaxOverflow = maxOverflow;
		MaxUnderflow = maxUnderflow;

		PlacementMargin = placementMargin;

		AllignToTerrain = allignToTerrain;
		RandomOrientation = randomOrientation;

		MinScale = minScale;
		MaxScale = maxScale;

		CanBePlacedOutsideRange = canBePlacedOutsideRange;
		PathfindingTag = pathfindingTag;

		GhostPrefab = ghostPrefab;

		ExtractPrefabStructureData( prefab, cellSize, unwalkableMask, reverseUnwalkableMask, placementMargin );
	}

	private void ExtractPrefabStructureData( GameObject prefab, float cellSize, bool unwalkableMask, bool reverseUnwalkableMask, int placementMargin )
	{
		var prefabGameObject = prefab;
		// A mask child is found by name anywhere below the prefab root, as the prefab name
		// followed by the configured postfix.
		var placementStructureMaskName = prefabGameObject.name + GameRoot.Instance.Config.PlacementMaskPostfix;
		Transform placementMaskTransform = ObjectUtils.FindTransformByNameDown( prefabGameObject.transform, placementStructureMaskName );
		// Without a matching child or a mesh on it, the footprint falls back to a single Valid
		// cell at (0, 0).
		BasePlacementMask = new ValidityMask( 1, 1, CellState.Valid, new Cell( 0, 0 ) );
		if ( placementMaskTransform != null )
		{
			var meshFilter = placementMaskTransform.GetComponent( typeof( MeshFilter ) ) as MeshFilter;
			if ( meshFilter != null && meshFilter.sharedMesh != null )
			{
				BasePlacementMask = new ValidityMask( meshFilter.sharedMesh, cellSize );
			}
		}

		//Unwalkalble mask
		BaseUnwalkableMask = new ValidityMask( 0, 0, CellState.Unused, new Cell( 0, 0 ) ); //Prefill withh default
		if ( unwalkableMask == true )
		{
			//This struct has unwalkable mask
			prefabGameObject = prefab;
			var unwalkableMaskName = prefabGameObject.name + GameRoot.Instance.Config.UnwalkableMaskPostfix;
			var unwalkableMaskTransform = ObjectUtils.FindTransformByNameDown( prefabGameObject.transform, unwalkableMaskName );
			// With the flag on, a missing child or mesh leaves the unwalkable mask equal to a copy
			// of the placement mask.
			BaseUnwalkableMask = BasePlacementMask.Copy(); //Prefill with placement
			if ( unwalkableMaskTransform != null )
			{
				var meshFilter = unwalkableMaskTransform.GetComponent( typeof( MeshFilter ) ) as MeshFilter;
				if ( meshFilter != null && meshFilter.sharedMesh != null )
				{
					BaseUnwalkableMask = new ValidityMask( meshFilter.sharedMesh, cellSize );
				}
			}

			// The reverse option runs last, on whichever mask was chosen above, including the
			// placement copy.
			if ( reverseUnwalkableMask )
			{
				BaseUnwalkableMask.ChangeCellsState( CellState.Unused, CellState.Valid, CellState.Unused );
			}
		}

		// The margin mask starts from the placement mask, not the unwalkable one, and grows by
		// placementMargin cells in the Valid state.
		BasePlacementMaskWithMargin = BasePlacementMask.Copy();
		BasePlacementMaskWithMargin.AddMargin( placementMargin, true, true, CellState.Valid );
	}
}
