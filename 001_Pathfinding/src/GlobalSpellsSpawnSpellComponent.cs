/*
 * Scatters copies of spellPrefab over the whole terrain grid. OnTakeAction lays out a jittered
 * lattice of cells spaced about spellRange apart, and OnUpdate spawns a spell at a cell centre
 * whenever SpawnInterval reports a positive count. The spell object is destroyed once no cells are
 * left.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlobalSpellsSpawnSpellComponent : BaseSpellComponent
{
	public GameObject spellPrefab;
	public float minSpellCastTime = 0.0f;
	public float maxSpellCastTime = 2;
	public float spellRange = 5;

	public float positionByRangeDeviation = 0.1f;

	public float timeToSpawnNewSpell = 1;

	private class SpellData
	{
		public Cell Cell{ get; set; }
	}

	private List<SpellData> SpellDataList{ get; set; }

	private Interval SpawnInterval { get; set; }

	protected override void OnAwake ()
	{
		base.OnAwake ();

		SpawnInterval = new Interval (timeToSpawnNewSpell);

		if (spellPrefab == null) {
			throw new System.NullReferenceException("spellPrefab");
		}
	}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
		float gridCellSize = terrainGrid.gridData.cellSize;
		int xRes = terrainGrid.gridData.xRes;
		int zRes = terrainGrid.gridData.zRes;

		Vector3 topLeftCorner = terrainGrid.GetCellCorner (new Cell(0,0), false, false);
		Vector3 bottomRightCorner = terrainGrid.GetCellCorner (new Cell(xRes - 1,zRes - 1), true, true);
		float terrainXSize = bottomRightCorner.x - topLeftCorner.x;
		float terrainZSize = bottomRightCorner.z - topLeftCorner.z;

		// The count is truncated: a 23-unit-wide terrain with spellRange 5 gets 4 columns.
		int xSpells = (int)(terrainXSize / spellRange);
		int zSpells = (int)(terrainZSize / spellRange);

		SpellDataList = new List<SpellData>(zSpells * xSpells);

		float playerPositionDev = positionByRangeDeviation * spellRange;

		for (int i = 0; i < zSpells * 2; i++) 
		{
			// Only odd steps of a doubled count are used, which places samples at strip centres.
			// With 4 columns, the factors are 0.125, 0.375, 0.625 and 0.875.
			if((i & 1) == 0)
			{
				continue;
			}
			float zFactor = (float)i / (zSpells * 2);
			for (int j = 0; j < xSpells * 2; j++) 
			{
				if((j & 1) == 0)
				{
					continue;
				}

				float xFactor = (float)j / (xSpells * 2);
				float x = topLeftCorner.x * (1f - xFactor) + bottomRightCorner.x * xFactor;
				// With positionByRangeDeviation 0.1 and spellRange 5, each coordinate moves by up
				// to 0.5 either way.
				x += UnityEngine.Random.Range(-playerPositionDev, playerPositionDev);
				float z = topLeftCorner.z * (1f - zFactor) + bottomRightCorner.z * zFactor;
				z += UnityEngine.Random.Range(-playerPositionDev, playerPositionDev);
				Cell cell;
				// Points jittered off the grid produce no cell and are dropped, so the list can
				// hold fewer than xSpells times zSpells entries.
				if(terrainGrid.GetCellAtPoint(new Vector3(x, 0, z), out cell))
				{
					SpellData spellData = new SpellData();
					spellData.Cell = cell;
					SpellDataList.Add(spellData);
				}
			}

			SpellDataList.Shuffle();
		}
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (IsActionTaken == false) {
			return;
		}

		int spawnCount = SpawnInterval.Update (dTime);
		if (spawnCount <= 0) {
			return;
		}
		if (SpellDataList.Count == 0) {
			ObjectUtils.Destroy (gameObject);
			return;
		}


		// Only one spell spawns per update, however large the count.
		SpellData spellData = SpellDataList.Pop ();
		Vector3 point;
		if (GameRoot.Instance.TerrainGrid.GetCellCenterPoint (spellData.Cell, out point))
		{
			GameObject.Instantiate (spellPrefab, point, Quaternion.identity);
		}
	}
}
