/*
 * Builds a chain of elements one at a time. For the current entry of consecutiveElements, it
 * places a collector structure on the terrain grid and spawns a shrunken element above it. Each
 * object the collector reports as collected grows that element. At full scale the collector is
 * destroyed, the element is queued to drop along droppingProgress onto the collector's position,
 * and the next entry is started. When a drop ends, that cell's movement node is raised to the drop
 * height, made walkable and marked invalid for placement, and ElementsPlaced goes up by one.
 * IsCompleted becomes true once the index passes the last entry.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

/// <summary>
/// Script used to place structures in order while meeting certain requirements
/// </summary>
public class BuilderCollectibleObjectsCollectorManagerComponent : MonoBehaviour
{
	/// <summary>
	/// An element that has reached full scale and is dropping; time is its elapsed drop time,
	/// evaluated against droppingProgress.
	/// </summary>
	private class CompletedPartData
	{
		public Transform part;
		public Cell cell;
		public Vector3 destinationPosition;
		public Vector3 initialPosition;
		public float time;
	}

	[Serializable]
	public class ElementData
	{
		public Transform transform;

		public GameObject builtElementPrefab;
	}

	public GameObject collectorPrefab;

	public GameObject constructionProcessEffectPrefab;

	public Vector3 constructionProcessEffectShift = Vector3.up * 0.5f;

	public bool alignContainerToCellXZ = true;

	/// <summary>
	/// Contains elements that needs to be built in order
	/// </summary>
	public ElementData[] consecutiveElements;

	/// <summary>
	/// Collected-event count at which the growth target reaches 1.0; more events clamp to the same
	/// target.
	/// </summary>
	public int rocksPerElement = 5;

	public Vector3 elementCreationShift = Vector3.up * 5.0f;

	public float elementInitialScale = 0.1f;

	/// <summary>
	/// The default drop takes 2 seconds, moving from progress 0 to 1. A drop ends once its time
	/// reaches the curve's last key.
	/// </summary>
	public AnimationCurve droppingProgress = AnimationCurve.Linear(0, 0,2, 1);

	/// <summary>
	/// Both values are changed here only through SetByPassReadOnly.
	/// </summary>
	ValueObject<bool> isCompleted = new ValueObject<bool>(null, true);

	public IValueObject<bool> IsCompleted
	{
		get
		{
			return isCompleted;
		}
	}

	ValueObject<int> elementsPlaced = new ValueObject<int>(null, true);

	public IValueObject<int> ElementsPlaced
	{
		get
		{
			return elementsPlaced;
		}
	}

	private Transform CurrentElement { get; set; }
	private int CurrentRocksCount { get; set; }
	private int CurrentTransformIndex { get; set; }
	private ICollectibleObjectsCollector CurrentCollector { get; set; }
	private IStructurePrebuildData PrebuildData { get; set; }
	private List<CompletedPartData> CompletedPartsData { get; set; }
	/// <summary>
	/// Particle effect shown at the element currently being built; null once the last element is
	/// done.
	/// </summary>
	private Transform CurrentConstructionProcessEffect;

	private void Start()
	{
		if (collectorPrefab == null)
		{
			throw new NullReferenceException("collectorPrefab");
		}
		if (constructionProcessEffectPrefab == null)
		{
			throw new NullReferenceException("constructionProcessEffectPrefab");
		}
		if (consecutiveElements == null || consecutiveElements.Length == 0)
		{
			throw new GameException("consecutiveElements cannot be empty");
		}
		
		CompletedPartsData = new List<CompletedPartData>();

		// Snaps only X and Z to the containing cell's center; the height is kept.
		if (alignContainerToCellXZ)
		{
			Vector3 centerXZOfCell;
			GameRoot.Instance.TerrainGrid.GetCellCenterXZAtPoint(transform.position, out centerXZOfCell);
			centerXZOfCell.y = transform.position.y;
			transform.position = centerXZOfCell;
		}

		// Extracted once and reused for every collector placed later.
		PrebuildData = StructureUtils.ExtractStructurePrebuildData(collectorPrefab);

		// CurrentTransformIndex is 0 here, so construction starts at the first entry.
		GenerateStructureAtTransform(consecutiveElements[CurrentTransformIndex].transform);

		GenerateCreationElementForIndex(CurrentTransformIndex);

		CurrentConstructionProcessEffect = ((GameObject)Instantiate(constructionProcessEffectPrefab, consecutiveElements[CurrentTransformIndex].transform.position + constructionProcessEffectShift, Quaternion.identity)).transform;
	}
	
	/// <summary>
	/// Generate structure in selected transform
	/// </summary>
	private void GenerateStructureAtTransform(Transform transform)
	{
		Cell structureCell;
		GameRoot.Instance.TerrainGrid.GetCellAtPoint(transform.position, out structureCell);

		// Marks the cell Valid using a square one cell size wide, centered on the element's
		// anchor, before the structure is placed on it.
		float localHalfCellSize = GameRoot.Instance.TerrainGrid.gridData.cellSize * 0.5f;
		Vector3 center = transform.position;

		Vector3 corner0 = center + new Vector3(-localHalfCellSize, 0, -localHalfCellSize);
		Vector3 corner1 = center + new Vector3(-localHalfCellSize, 0, localHalfCellSize);
		Vector3 corner2 = center + new Vector3(localHalfCellSize, 0, localHalfCellSize);
		Vector3 corner3 = center + new Vector3(localHalfCellSize, 0, -localHalfCellSize);
		GameRoot.Instance.TerrainGrid.SetCell(structureCell, CellState.Valid, corner0, corner1, corner2, corner3);
		
		StructureOrientation structureOrientation = StructureUtils.RoatationToStructureOrientationAprox(transform.rotation);
		
		IStructure structure = GameRoot.Instance.GridSystem.PlaceStructure(PrebuildData, structureCell, structureOrientation);
		structure.GameObject.transform.rotation = transform.rotation;
		// The placed structure must implement ICollectibleObjectsCollector, because the event
		// subscription below dereferences the cast result.
		CurrentCollector = structure as ICollectibleObjectsCollector;

		CurrentCollector.CollectibleCollected += Collector_CollectibleCollected;
	}
	
	/// <summary>
	/// Generates building element in selected transform and rotation
	/// </summary>
	private void GenerateCreationElementForIndex(int index)
	{
		GameObject builtElementPrefab = consecutiveElements[index].builtElementPrefab;
		CurrentElement = ((GameObject)Instantiate(
			builtElementPrefab, consecutiveElements[index].transform.position + elementCreationShift, consecutiveElements[index].transform.rotation)).transform;

		// Starts small; Update grows it toward full scale as rocks arrive.
		CurrentElement.localScale = Vector3.one * elementInitialScale;
	}
	
	private void Collector_CollectibleCollected(object sender, CollectibleCollectedEventArgs e)
	{
		// Reset to 0 when the element completes.
		CurrentRocksCount++;
	}
	
	/// <summary>
	/// SmoothDamp velocity state, kept across frames and across elements and never reset.
	/// </summary>
	float scaleVelocity;
	
	private void Update()
	{
		// Iterates backward because finished entries are removed with RemoveAt inside the loop.
		for (int completed_part_data_index = CompletedPartsData.Count - 1; completed_part_data_index >= 0; completed_part_data_index--)
		{
			CompletedPartData completed_data = CompletedPartsData[completed_part_data_index];

			completed_data.time += Time.deltaTime;
			
			float normalized_droppingTime = droppingProgress.Evaluate(completed_data.time);

			// Linear blend from the start position to the destination, weighted by the curve value
			// at the elapsed time.
			Vector3 newPosition = completed_data.initialPosition * (1.0f - normalized_droppingTime) + completed_data.destinationPosition * normalized_droppingTime;
			completed_data.part.position = newPosition;

			if (droppingProgress.keys.Last().time <= completed_data.time)
			{
				GameRoot.Instance.MovementGrid.SetNodePositionY(completed_data.cell, completed_data.destinationPosition.y);
				GameRoot.Instance.MovementGrid.SetWalkability(completed_data.cell, true, true, true);
				GameRoot.Instance.PlacementGrid.SetPlacementValidityForCell(completed_data.cell, false);

				CompletedPartsData.RemoveAt(completed_part_data_index);

				elementsPlaced.SetByPassReadOnly(elementsPlaced.Value + 1);
			}

			// Checked only while a part is in the list, so IsCompleted turns true one frame after
			// the last element reaches full scale, while that element is still dropping.
			if (CurrentTransformIndex >= consecutiveElements.Length)
			{
				isCompleted.SetByPassReadOnly(true);
			}
		}

		if (CurrentElement != null)
		{
			// With rocksPerElement 5 and elementInitialScale 0.1, 4 rocks give a ratio of 0.8 and
			// a target of 0.2×0.1 + 0.8 = 0.82; 5 rocks give a target of 1.0.
			float rocks_necessary_ratio = (float)CurrentRocksCount / (float)rocksPerElement;
			
			float newScale = Mathf.Clamp01((1 - rocks_necessary_ratio) * elementInitialScale + rocks_necessary_ratio * 1.0f);
			float currentScale = CurrentElement.localScale.x;

			// SmoothDamp approaches its target only gradually. Aiming at 110% of the target lets
			// the clamped scale actually reach 1.0 once all rocks are in. The 4-rock target
			// becomes 0.902, so that case stays below completion.
			newScale = Mathf.SmoothDamp(currentScale, newScale * 1.1f, ref scaleVelocity, 1.0f);
			newScale = Mathf.Clamp01(newScale);

			CurrentElement.localScale = Vector3.one * newScale;

			// Reaching full scale hands the element over to the drop list and tears down the
			// current collector.
			if (newScale >= 1.0f)
			{
				CompletedPartData completed_data = new CompletedPartData();
				completed_data.part = CurrentElement;
				completed_data.cell = CurrentCollector.Cell;
				completed_data.destinationPosition = CurrentCollector.GameObject.transform.position;
				completed_data.initialPosition = CurrentElement.position;

				CompletedPartsData.Add(completed_data);
				
				// The handler is unsubscribed before Destroy so the destroyed collector no longer
				// adds to the rock count.
				CurrentCollector.CollectibleCollected -= Collector_CollectibleCollected;
				CurrentCollector.Destroy();
				CurrentCollector = null;

				CurrentElement = null;

				if (CurrentConstructionProcessEffect != null)
				{
					List<ParticleSystem> particles = ObjectUtils.FindComponentsDown<ParticleSystem>(CurrentConstructionProcessEffect);
					foreach (ParticleSystem particle in particles)
					{
						// Only emission is stopped, so existing particles can finish; the effect
						// object is no longer tracked here.
						particle.enableEmission = false;
					}
				}

				CurrentConstructionProcessEffect = null;

				// Advances to the next entry if there is one. Past the end, CurrentElement stays
				// null and growth stops.
				CurrentTransformIndex++;
				if (CurrentTransformIndex < consecutiveElements.Length)
				{
					GenerateStructureAtTransform(consecutiveElements[CurrentTransformIndex].transform);
					GenerateCreationElementForIndex(CurrentTransformIndex);

					CurrentConstructionProcessEffect = ((GameObject)Instantiate(constructionProcessEffectPrefab, consecutiveElements[CurrentTransformIndex].transform.position + constructionProcessEffectShift, Quaternion.identity)).transform;
				}

				// The count is shared by all elements, so it restarts for the next one.
				CurrentRocksCount = 0;
			}
		}
	}
}
