/*
 * Spreads creep objects cell by cell over the terrain-grid cells that lie inside a polygon region,
 * and plays a looping sound chosen by how many cells are covered. Start builds a mask over the
 * cell rectangle around the polygon and keeps the grid state only for cells inside it. It then
 * seeds creep either on every valid cell or on the starting points. Each Update clears slots whose
 * object was destroyed, counts the rest, and picks a sound tier. It also counts down each creep's
 * timer; when a timer runs out, creep spreads to the empty valid side neighbours. StartCreepingAt
 * needs Start to have set MinCell and the arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CreepRegionComponent : MonoBehaviour {
	public PolyLineComponent polyLine;
	public GameObject[] creepPrefabs;
	public Transform[] creepStartingPoints;
	public bool startFullyCreeped;
	public bool randomOrientation = true;
	public AnimationCurve timeToCreepNeighbours = AnimationCurve.Linear(0.0f, 0.5f, 1.0f, 2.0f);
	public CreepSoundSettings[] creepSound;
	public Transform soundPosition;

	private IVector3 SoundPosition {
		get;set;
	}

	public int CreepedCellsCount {
		get;protected set;
	}

	/// <summary>
	/// One sound tier. Awake sorts the tiers by maxCreepedCellsCount in ascending order, and
	/// UpdateSound's scan depends on that order.
	/// </summary>
	[Serializable]
	public class CreepSoundSettings {
		public int maxCreepedCellsCount;
		public SoundInfoData sound;
	}

	/// <summary>
	/// When creepObject is destroyed, Update clears the slot, so a neighbour can creep that cell
	/// again.
	/// </summary>
	private class CreepObjectData {
		public Transform creepObject;
		public float timeLeftToCreepNeighbours;
	}

	private Cell MinCell {
		get;
		set;
	}

	private Cell MaxCell {
		get;
		set;
	}

	/// <summary>
	/// Indexed by [x - MinCell.x, z - MinCell.z]. Cells outside the polygon stay Unused, so only
	/// cells inside it whose grid state is Valid can take creep.
	/// </summary>
	private ValidityMask CreepableCells {
		get;
		set;
	}

	/// <summary>
	/// A null entry means the cell has no creep; the same indices as CreepableCells.
	/// </summary>
	private CreepObjectData[,] CreepObjectsData {
		get;
		set;
	}


	private CreepSoundSettings CurrentCreepSoundSettings {
		get;
		set;
	}

	private ISoundData CurrentCreepSoundData {
		get;
		set;
	}

	private void Awake() {
		if(polyLine == null) {
			throw new NullReferenceException("polyLine");
		}
		if(creepPrefabs.Length == 0) {
			throw new GameException("creepPrefabs is empty");
		}
		if(creepStartingPoints == null) {
			creepStartingPoints = new Transform[0];
		}
		if(soundPosition == null) {
			soundPosition = transform;
		}
		SoundPosition = new Vector3Transform(soundPosition);
		if(creepSound != null) {
			Array.Sort(creepSound, (x, y) => Comparer<int>.Default.Compare(x.maxCreepedCellsCount, y.maxCreepedCellsCount));
		}
	}

	private void Start() {
		Vector3[] polyLineVector 	= polyLine.GetPositionsAbsolute();
		Vector2[] boundsVector 		= polyLineVector.Convert(v => new Vector2(v.x, v.z));
		Bounds regionBounds 		= MathUtils.CalculateBounds(polyLineVector);

		TerrainGrid grid 	= GameRoot.Instance.TerrainGrid;

		MinCell 			= grid.GetCellAtPointUnsafe(regionBounds.min);
		MaxCell 			= grid.GetCellAtPointUnsafe(regionBounds.max);


		// The local arrays span MinCell up to MaxCell, both included.
		int xCellsCount 	= MaxCell.x - MinCell.x + 1;
		int zCellsCount		= MaxCell.z - MinCell.z + 1;

		// For example, MinCell (3,5) and MaxCell (6,7) give 4 by 3 arrays, and the world cell
		// (4,6) sits at index [1,1].
		CreepableCells 		= new ValidityMask(xCellsCount, zCellsCount, CellState.Unused, new Cell(0, 0));
		CreepObjectsData 	= new CreepObjectData[xCellsCount, zCellsCount];

		//Calculates all proper cells
		for(int z = MinCell.z; z <= MaxCell.z; z++) {
			for(int x = MinCell.x; x <= MaxCell.x; x++) {
				Cell cell = new Cell(x,z);
				if(IsCellInsideRegion(cell)) {
					CreepableCells.mask[x - MinCell.x, z - MinCell.z] = grid.GetCellState(new Cell(x,z));
				} 
			}
		}

		if(startFullyCreeped) {
			for(int i = 0; i < xCellsCount; i++) {
				for(int j = 0; j < zCellsCount; j++) {
					if(IsIndexProperForCreep(i, j)) {
						CreepAtIndex(i, j);
					}
				}
			}

		} else {
			foreach(Transform pos in creepStartingPoints) {
				Cell cell 	= GameRoot.Instance.TerrainGrid.GetCellAtPointUnsafe(pos.position);
				int i 		= cell.x - MinCell.x;
				int j 		= cell.z - MinCell.z;
				// Fails for a point outside the region, a cell that is not Valid, or a point whose
				// cell an earlier point already creeped.
				if(!IsIndexProperForCreep(i, j)) {
					throw new GameException("creepStartPoint is not proper for creeping.");
				}
				CreepAtIndex(i, j);
			}

		}
	}

	/// <summary>
	/// The range check comes before the mask lookup, so neighbours past the edges are rejected
	/// instead of indexing out of range.
	/// </summary>
	private bool IsIndexProper(int i, int j) {
		return i >= 0 && j >= 0 && i < CreepObjectsData.GetLength(0) && j < CreepObjectsData.GetLength(1) 
				&& CreepableCells.mask[i,j] == CellState.Valid;
	}

	private bool IsIndexProperForCreep(int i, int j) {
		return IsIndexProper(i,j) && CreepObjectsData[i,j] == null;
	}

	private void CreepAtIndex(int i, int j) {
		CreepObjectData data = new CreepObjectData();
		Cell cell 			= IndexToRealCell(i, j);
		Vector3 pointToCreate 	= GameRoot.Instance.TerrainGrid.GetCellCenterPointUnsafe(cell);
		Quaternion orientation  = randomOrientation ? 
									Quaternion.AngleAxis(UnityEngine.Random.value * 360.0f, Vector3.up) :
									Quaternion.identity;
		GameObject prefab 		= creepPrefabs[UnityEngine.Random.Range(0, creepPrefabs.Length)];
		data.creepObject 		= (Instantiate(prefab, pointToCreate, orientation) as GameObject).transform;
		data.creepObject.parent = transform;
		ResetTimeToCreepNeighbours(data);
		CreepObjectsData[i,j] 	= data;
	}

	/// <summary>
	/// Picks a random point in the curve's time range, from 0 to its last key, and uses the curve's
	/// value there as seconds. With the default curve, a random 0.5 gives 1.25 s.
	/// </summary>
	private void ResetTimeToCreepNeighbours(CreepObjectData data) {
		data.timeLeftToCreepNeighbours = timeToCreepNeighbours.Evaluate(
			UnityEngine.Random.value * timeToCreepNeighbours.keys.Last().time
		);
	}

	private Cell IndexToRealCell(int i, int j) {
		return MinCell + new Cell(i, j);
	}

	private void Update() {
		float dt = Time.deltaTime;

		int iMax = CreepObjectsData.GetLength(0);
		int jMax = CreepObjectsData.GetLength(1);

		int creepedCellsCount = 0;
		for(int j = 0; j < jMax; j ++) {
			for(int i = 0; i < iMax; i ++) {

				if( CreepObjectsData[i, j] != null)
				{
					// A destroyed Unity object compares equal to null, so its slot is freed and no
					// longer counted.
					if(CreepObjectsData[i, j].creepObject == null) {
						CreepObjectsData[i, j] = null;
					} else {
						creepedCellsCount++;
					}
				}		
			}
		}
		CreepedCellsCount = creepedCellsCount;

		UpdateSound(creepedCellsCount);
		// Cells creeped during this scan get a fresh timer, which is decremented in the same frame
		// if the scan reaches them later.
		for(int j = 0; j < jMax; j ++) {
			for(int i = 0; i < iMax; i ++) {
				
				if(CreepObjectsData[i, j] != null) {
					CreepObjectsData[i, j].timeLeftToCreepNeighbours -= dt;
					if(CreepObjectsData[i, j].timeLeftToCreepNeighbours <= 0.0f) {
						ResetTimeToCreepNeighbours(CreepObjectsData[i, j]);
						CreepPossibleNeighboursOf(i,j);
					}
				}
			}
		}
	}

	

	/// <summary>
	/// Only the four side neighbours are tried, not diagonals, and each one only if it is in range,
	/// Valid and empty.
	/// </summary>
	private void CreepPossibleNeighboursOf(int i, int j) {
		int deltaI = 0;
		int deltaJ = 0;

		deltaI = -1; deltaJ = 0;
		if(IsIndexProperForCreep(i + deltaI, j + deltaJ)) {
			CreepAtIndex(i + deltaI, j + deltaJ);
		}

		deltaI = +1; deltaJ = 0;
		if(IsIndexProperForCreep(i + deltaI, j + deltaJ)) {
			CreepAtIndex(i + deltaI, j + deltaJ);
		}

		deltaI = 0; deltaJ = -1;
		if(IsIndexProperForCreep(i + deltaI, j + deltaJ)) {
			CreepAtIndex(i + deltaI, j + deltaJ);
		}

		deltaI = 0; deltaJ = +1;
		if(IsIndexProperForCreep(i + deltaI, j + deltaJ)) {
			CreepAtIndex(i + deltaI, j + deltaJ);
		}
	}

	/// <summary>
	/// Recomputes the polyline and its bounds on each call. It first checks the bounding box and
	/// then the polygon on XZ; y is set to the bounds centre so that height cannot exclude the
	/// cell.
	/// </summary>
	private bool IsCellInsideRegion(Cell cell) {
		Vector3[] polyLineVector = polyLine.GetPositionsAbsolute();
		Bounds regionBounds = MathUtils.CalculateBounds(polyLineVector);

		Vector3 cellPosition	= GameRoot.Instance.TerrainGrid.GetCellCenterXZ(cell);
		cellPosition.y = regionBounds.center.y;
		if(regionBounds.Contains(cellPosition)) {
			Vector2[] boundsVector 		= polyLineVector.Convert(v => new Vector2(v.x, v.z));
			return MathUtils.IsPointInPolygon(boundsVector, new Vector2(cellPosition.x, cellPosition.z));
		}
		return false;
	}


	private void UpdateSound(int creepedCellsCount) {
		if(creepSound == null || creepSound.Length == 0) {
			return;
		}

		// Fading out and clearing the settings here makes the next non-zero count start a sound
		// again.
		if(creepedCellsCount == 0 || !gameObject.activeInHierarchy) {

			DimnishCurrentCreepSound ();
			CurrentCreepSoundSettings = null;

		} else {

			// Tiers are sorted with maxima 10, 50 and 200. A count of 30 first reaches the tier
			// with max 50 at i = 1, so index 0 is used. A count of 5 stops at i = 0 and also uses
			// index 0. Counts above every max keep the last tier.
			CreepSoundSettings nextSetings = creepSound.Last();

			for(int i = 0; i < creepSound.Length; i++) {
				if(creepSound[i].maxCreepedCellsCount >= creepedCellsCount) {
					int useIndex = Mathf.Max(0, i - 1);
					nextSetings = creepSound[useIndex];
					break;
				}
			}
			// The tiers are compared by reference, so a new looping sound starts only when the
			// tier changes.
			if(CurrentCreepSoundSettings != nextSetings) {
				DimnishCurrentCreepSound();
				CurrentCreepSoundSettings = nextSetings;
				CurrentCreepSoundData = GameRoot.Instance.SoundManager.PlaySound( 
					new SoundInfo(CurrentCreepSoundSettings.sound, true) { Loop = true, Position = SoundPosition }
				);
			}
		}
	}

	private void DimnishCurrentCreepSound () {
		// Hands the sound to a fade task and drops the reference; the task manager handles the
		// rest.
		if(CurrentCreepSoundData != null && !CurrentCreepSoundData.IsDestroyed) {				
			DimnishSoundTask t = new DimnishSoundTask(CurrentCreepSoundData, 1.0f, true);
			GameRoot.Instance.TaskManager.Add(t);
			CurrentCreepSoundData = null;
		}
	}

	/// <summary>
	/// Returns false if the position is off the grid, outside the region, not Valid, or already
	/// creeped.
	/// </summary>
	public bool StartCreepingAt(Vector3 position) {
		Cell cell;
		if(!GameRoot.Instance.TerrainGrid.GetCellAtPoint(position, out cell)) {
			return false;
		}
		int i 		= cell.x - MinCell.x;
		int j 		= cell.z - MinCell.z;
		if(!IsIndexProperForCreep(i, j)) {
			return false;
		}
		CreepAtIndex(i, j);
		return true;
	}
}
