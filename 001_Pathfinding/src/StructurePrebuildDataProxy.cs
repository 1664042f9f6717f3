/*
 * Copies another prebuild data set into fully settable properties, so a structure can be built
 * from adjusted settings while the source stays reachable through StructurePrebuildDataOriginal.
 */
using UnityEngine;

public class StructurePrebuildDataProxy : IStructurePrebuildData
{
	public string Name { get; set; }
	public GameObject Prefab { get; set; }

	public float MaxOverflow { get; set; }
	public float MaxUnderflow { get; set; }

	public ValidityMask BasePlacementMask { get; set; }
	public ValidityMask BaseUnwalkableMask { get; set; }
	public ValidityMask BasePlacementMaskWithMargin { get; set; }

	public int PlacementMargin { get; set; }

	public bool AllignToTerrain { get; set; }
	public Vector3 RandomOrientation { get; set; }

	public float MinScale { get; set; }
	public float MaxScale { get; set; }

	public bool CanBePlacedOutsideRange { get; set; }
	public uint PathfindingTag { get; set; }

	public GameObject GhostPrefab { get; set; }

	public IStructurePrebuildData StructurePrebuildDataOriginal { get; protected set; }

	public StructurePrebuildDataProxy( IStructurePrebuildData prebuildData, bool setUnwalkableSameAsPlacement )
	{
		StructurePrebuildDataOriginal = prebuildData;

		Name = prebuildData.Name;
		Prefab = prebuildData.Prefab;

		MaxOverflow = prebuildData.MaxOverflow;
		MaxUnderflow = prebuildData.MaxUnderflow;

		BasePlacementMask = prebuildData.BasePlacementMask;
		// With the flag set, the placement mask also serves as the unwalkable mask, so Structure
		// takes the GenerateWalkableMask path whenever that mask is not empty.
		BaseUnwalkableMask = setUnwalkableSameAsPlacement ? prebuildData.BasePlacementMask : prebuildData.BaseUnwalkableMask;
		// The margin mask is taken as given and is never rebuilt from PlacementMargin, so changing
		// PlacementMargin on this proxy later leaves it unchanged.
		BasePlacementMaskWithMargin = prebuildData.BasePlacementMaskWithMargin;

		PlacementMargin = prebuildData.PlacementMargin;

		AllignToTerrain = prebuildData.AllignToTerrain;
		RandomOrientation = prebuildData.RandomOrientation;

		MinScale = prebuildData.MinScale;
		MaxScale = prebuildData.MaxScale;

		CanBePlacedOutsideRange = prebuildData.CanBePlacedOutsideRange;
		PathfindingTag = prebuildData.PathfindingTag;

		GhostPrefab = prebuildData.GhostPrefab;

	}
}
