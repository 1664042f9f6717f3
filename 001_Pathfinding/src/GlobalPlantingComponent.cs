/*
 * Plants a random number of structure prefabs across the terrain over time. Start picks each
 * plant's delay, orientation and cell, and Update counts the delays down. When an effect delay
 * runs out, the placement is checked again: an invalid entry is dropped, and a valid one spawns
 * plantingEffect on the cell. plantingDelayAfterEffect later, the structure is placed if the cell
 * still allows it. The object destroys itself once every entry has been planted or dropped. Awake
 * throws unless plantPrefab carries structure prebuild data and plantingEffect is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


	public class GlobalPlantingComponent : MonoBehaviour 
	{
		
		public GameObject plantPrefab;
		public float minPlantingTime = 0.0f;
		public GameObject plantingEffect;
		
		public float maxPlantingTime = 2.0f;
		public float plantingDelayAfterEffect = 0.5f;
		public int minPlantsCount = 5;
		public int maxPlantsCount = 10;

		
		//============================
		// Attributes
		//============================

		IStructurePrebuildData PrebuildData {get; set;}

		List<PlantingData> PlantingDataList {get; set;}
		
		bool IsPlanting {get; set;}
		
		//============================
		// Messages
		//============================

		void Awake()
		{
			PrebuildData = StructureUtils.ExtractStructurePrebuildData(plantPrefab);
			
			if (PrebuildData == null)
				throw new GameException("plantPrefab is not a structure");
			
			if (plantingEffect == null)
				throw new NullReferenceException("plantingEffect");
		}
		

		void Start()
		{
			StartPlanting();
		}

		void StartPlanting()
		{
			IsPlanting = true;

			var gridX = GameRoot.Instance.TerrainGrid.gridData.xRes;
			var gridZ = GameRoot.Instance.TerrainGrid.gridData.zRes;

			// Integer Random.Range excludes its upper bound, so the defaults give 5 to 9 plants;
			// orientation likewise draws 0 to 3, and cells span the full grid.
			var count = UnityEngine.Random.Range(minPlantsCount, maxPlantsCount);

			PlantingDataList = new List<PlantingData>();

			for (var i = 0; i < count; i++)
			{
				var pd = new PlantingData();
				pd.TimeLeftToEffect = UnityEngine.Random.Range(minPlantingTime, maxPlantingTime);
				pd.TimeLeftToPlant = pd.TimeLeftToEffect + plantingDelayAfterEffect;
				pd.PlantOrientation = (StructureOrientation)UnityEngine.Random.Range(0, 4);

				// Up to 100 random cells are tried; if none is valid, the last one is kept and the
				// entry is dropped at its effect time unless that cell has become valid by then.
				for(var j =0; j < 100; j++)
				{
					var cell = new Cell(UnityEngine.Random.Range(0, gridX), UnityEngine.Random.Range(0, gridZ));

					pd.PlantingPositions = cell;
					
					if (IsPlantingPositionValid(cell, pd.PlantOrientation))
						break;
				}

				PlantingDataList.Add(pd);
			}
		}

		void Update()
		{
            if (Time.timeScale == 0)
                return;

            if (! IsPlanting)
                return;

            var deltaTime = Time.deltaTime;

			if (PlantingDataList.Count == 0)
			{
				ObjectUtils.Destroy(gameObject);
				return;
			}

			// Iterating backwards lets RemoveAt run without skipping the next entry.
			for(var i = PlantingDataList.Count - 1; i >= 0 ; i--)
			{
				if (! PlantingDataList[i].EffectSpawned)
				{
					PlantingDataList[i].TimeLeftToEffect -= deltaTime;
					
					if (PlantingDataList[i].TimeLeftToEffect <= 0)
					{
						if (! IsPlantingPositionValid(PlantingDataList[i].PlantingPositions, PlantingDataList[i].PlantOrientation))
						{
							PlantingDataList.RemoveAt(i);
							continue;
						}

						PlantingDataList[i].EffectSpawned = true;
						SpawnEffect(PlantingDataList[i].PlantingPositions);
					}
				}

				// The plant timer runs from the start, so it falls due plantingDelayAfterEffect
				// after the effect; a large frame step can trigger both in the same frame.
				PlantingDataList[i].TimeLeftToPlant -= deltaTime;
				
				if (PlantingDataList[i].TimeLeftToPlant <= 0)
				{
					// TryPlantingAt checks validity again, so a cell taken after the effect yields
					// no plant, yet the entry is removed either way.
					TryPlantingAt(PlantingDataList[i].PlantingPositions, PlantingDataList[i].PlantOrientation);
					PlantingDataList.RemoveAt(i);
				}
			}
		}

		bool IsPlantingPositionValid(Cell cell, StructureOrientation structureOrientation)
		{
			var grid = GameRoot.Instance.GridSystem;

			return grid.IsPlacementValid(PrebuildData, cell, structureOrientation);
		}

		bool TryPlantingAt(Cell cell, StructureOrientation structureOrientation)
		{
			if (! IsPlantingPositionValid(cell, structureOrientation))
				return false;

			var grid = GameRoot.Instance.GridSystem;

			grid.PlaceStructure(PrebuildData, cell, structureOrientation);

			return true;
		}

		void SpawnEffect(Cell cell)
		{
			Vector3 cellPoint;
            
            GameRoot.Instance.TerrainGrid.GetCellCenterPoint(cell, out cellPoint);
			
			Instantiate(plantingEffect, cellPoint, Quaternion.identity);

		}


		class PlantingData
		{
			public bool EffectSpawned {get; set;}
			public float TimeLeftToPlant {get; set;}
			public float TimeLeftToEffect {get; set;}
			public Cell PlantingPositions {get; set;}
			public StructureOrientation PlantOrientation {get; set;}
		}
	}
