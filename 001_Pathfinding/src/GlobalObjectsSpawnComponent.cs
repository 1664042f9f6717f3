/*
 * Spreads prefab instances across the whole terrain over time. Start divides the grid's extent
 * into slots of objectRange size, takes a jittered point at the middle of each slot, keeps the
 * points that land on a grid cell and shuffles them. Update then spawns at one candidate's cell
 * centre per timeToSpawnNewObject interval and destroys this object when none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

	public class GlobalObjectsSpawnComponent : MonoBehaviour 
	{
		
		public GameObject prefab;
		
		public float minTimeToSpawn = 0.0f;
		
		public float maxTimeToSpawn = 5.0f;
		
		public float objectRange = 5.0f;
		
		public float positionByRangeDeviation = 0.1f;

		public float timeToSpawnNewObject = 1.0f;


		//============================
		// Attributes
		//============================

		List<ObjectData> ObjectDataList {get; set;}

		Interval SpawnInterval {get; set;}


		//============================
		// Messages
		//============================

		protected void Start()
		{
			SpawnInterval = new Interval(timeToSpawnNewObject);

			if (prefab == null)
				throw new NullReferenceException("prefab");

			var grid = GameRoot.Instance.TerrainGrid;

			var cellSize = grid.gridData.cellSize; // Default we asssume gris contains square cells
			var xRes = grid.gridData.xRes;
			var zRes = grid.gridData.zRes;

			var cellMin = grid.GetCellCorner(new Cell(0, 0), false, false);
			// The lower corner of the first cell and the upper corner of the last cell give the
			// full terrain extent on x and z.
			var cellMax = grid.GetCellCorner(new Cell(xRes - 1, zRes - 1), true, true);;

			var xRange = cellMax.x - cellMin.x;
			var zRange = cellMax.z - cellMin.z;

			var gameObjectsCountX = (int)(xRange / objectRange);
			var gameObjectsCountZ = (int)(zRange / objectRange);

			ObjectDataList = new List<ObjectData>(gameObjectsCountZ * gameObjectsCountX);

			var positionDeviation = positionByRangeDeviation * objectRange;
			
			// Only odd indices out of twice the slot count are used, giving fractions (2k+1)/(2n),
			// the centres of n equal slices: with a 20 unit range and objectRange 5, the points
			// sit at 2.5, 7.5, 12.5 and 17.5 from the minimum.
			for (var zi = 0; zi < gameObjectsCountZ * 2; zi++)
			{
				if ((zi & 1) == 0)
					continue;
				
				var zPoint = (float) zi / (gameObjectsCountZ * 2);

				for (var xi = 0; xi < gameObjectsCountX * 2; xi++)
				{
					if ((xi & 1) == 0)
						continue;
					
					var xPoint = (float) xi / (gameObjectsCountX * 2);

					var position = cellMin.x * (1 - xPoint) + cellMax.x * xPoint;
					// Jitter is plus or minus positionByRangeDeviation times objectRange, 0.5
					// units with the defaults; points pushed off the grid are dropped below.
					position += UnityEngine.Random.Range(-positionDeviation, positionDeviation);

					var height = cellMin.z * (1 - zPoint) + cellMax.z * zPoint;
					height += UnityEngine.Random.Range(-positionDeviation, positionDeviation);

					Cell cell;
					
					if (grid.GetCellAtPoint(new Vector3(position, 0, height), out cell))
					{
						var data = new ObjectData();
						data.Cell = cell;
						ObjectDataList.Add(data);
					}
				}
			
				// The list is reshuffled after each row, so the final pass covers every candidate.
				ObjectDataList.Shuffle();
			}
		}

		void Update()
		{
            if (Time.timeScale == 0)
                return;

			var deltaTime = Time.deltaTime;
			
			if (SpawnInterval.Update(deltaTime) <= 0)
				return;

			// If the range is smaller than objectRange, no slots exist and the object destroys
			// itself on the first elapsed interval.
			if (ObjectDataList.Count == 0)
			{
				ObjectUtils.Destroy(gameObject);
				return;
			}

			var data = ObjectDataList.Pop();

			var position = Vector3.zero;

			if (GameRoot.Instance.TerrainGrid.GetCellCenterPoint(data.Cell, out position))
			{
				Instantiate(prefab, position, Quaternion.identity);
			}
		}


		//============================
		// Helper class
		//============================

		class ObjectData
		{
			public Cell Cell {get; set;}
		}
	}
