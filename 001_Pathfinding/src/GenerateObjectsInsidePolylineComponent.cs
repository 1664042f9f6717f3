/*
 * Scatters randomly chosen prefabs inside the area enclosed by a polyline, judged in the XZ plane.
 * Awake checks the setup and generates at Awake or Start, depending on generationTime. In
 * Unrestricted mode it tries random points in the polyline's bounds. In CellCenter mode it uses a
 * shuffled subset of the terrain grid cells that cover those bounds. Each point that passes is
 * given a weighted random prefab, a random yaw and a random scale, and the spawned object is
 * placed under this object.
 */
using UnityEngine;
using System;

public class GenerateObjectsInsidePolylineComponent : MonoBehaviour {

    public enum GenerationPlace {
        Unrestricted,
        CellCenter
    }

    public SceneLoadMethod generationTime;
    public GenerationPlace generationPlace = GenerationPlace.CellCenter;
    public PolyLineComponent polyLine;
    /// <summary>
    /// Unrestricted mode uses this as attempts per square unit of the bounds; CellCenter mode uses
    /// it as the fraction of covering cells to try.
    /// </summary>
    public float density = 1.0f;
    public ObjectToSpawn[] objectsPrefabs;

    [Serializable]
    public class ObjectToSpawn {
        public GameObject prefab;
        public float weight = 1;
        /// <summary>
        /// The curve is sampled at a random time between zero and its last key; the default curve
        /// always gives a scale of 1.
        /// </summary>
        public AnimationCurve scale = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
    }

    private void Awake() {

        if(polyLine == null) {
            throw new NullReferenceException("polyLine");
        }

        if(objectsPrefabs.Length == 0) {
            throw new GameException("objectsPrefabs is empty");
        }

        if(generationTime == SceneLoadMethod.Awake) {
            GenerateObjects();
        }
    }

    private void Start() {

        if(generationTime == SceneLoadMethod.Start) {
            GenerateObjects();
        }
    }

    private void GenerateObjects() {

        var polylinePositions = polyLine.GetPositionsAbsolute();

        // The Y value is dropped, so the inside test is done in the XZ plane.
        var polylinePositions2d = polylinePositions.Convert(v => new Vector2(v.x, v.z));

        Bounds polylineBounds = MathUtils.CalculateBounds(polylinePositions);

        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;

        // The weights array lines up index for index with objectsPrefabs.
        var objectsToSpawnWeights = objectsPrefabs.Convert(x => x.weight);

        if(generationPlace == GenerationPlace.Unrestricted) {

            float width = polylineBounds.size.x;
            float height = polylineBounds.size.z;
            // Bounds of 10 by 4 with density 0.5 give 20 attempts; points outside the polygon or
            // without a valid cell are skipped, so usually fewer objects appear.
            int generationsCount = (int)(width * height * density);

            for(int ii = 0; ii < generationsCount; ii += 1) {

                float xx = polylineBounds.min.x + UnityEngine.Random.value * width;
                float zz = polylineBounds.min.z + UnityEngine.Random.value * height;

                bool isInside = MathUtils.IsPointInPolygon(polylinePositions2d, new Vector2(xx, zz));

                if(!isInside) {
                    continue;
                }

                Vector3 position;
                // The point is passed at height 0, and the out position is used only when the call
                // returns true.
                bool validPosition = terrainGrid.GetApproximatedPositionInCell(new Vector3(xx, 0.0f, zz), out position);

                if(!validPosition) {
                    continue;
                }

                GenerateObjectAtPosition(objectsPrefabs, objectsToSpawnWeights, position);
            }
        }

        if(generationPlace == GenerationPlace.CellCenter) {

            Cell polylineBoundsMinCell = terrainGrid.GetCellAtPointUnsafe(polylineBounds.min);
            Cell polylineBoundsMaxCell = terrainGrid.GetCellAtPointUnsafe(polylineBounds.max);

            // These are counts of cells from the min cell to the max cell of the bounds, both
            // included; each cell is used at most once because the shuffled indexes never repeat.
            int widthCount = polylineBoundsMaxCell.x - polylineBoundsMinCell.x + 1;
            int heightCount = polylineBoundsMaxCell.z - polylineBoundsMinCell.z + 1;

            int[] cellIndexes = new int[widthCount * heightCount];

            for(int ii = 0; ii < cellIndexes.Length; ii += 1) {
                cellIndexes[ii] = ii;
            }

            // After the shuffle, taking the first entries gives a random subset of cells with no
            // repeats.
            cellIndexes = ArrayTools.Shuffle(cellIndexes);

            // With density above 1, the product is larger than cellIndexes.Length, so it is
            // capped to keep the loop from indexing past the array.
            int generationsCount = Mathf.Min(cellIndexes.Length, (int)(widthCount * heightCount * density));

            for(int ii = 0; ii < generationsCount; ii += 1) {

                // The index is read row by row: with widthCount 4, index 9 gives indexInLine 2 and
                // lineIndex 1, so the cell is (min.x + 1, min.z + 2).
                int indexInLine = cellIndexes[ii] / widthCount;
                int lineIndex = cellIndexes[ii] - indexInLine * widthCount;

                Cell cell = new Cell(polylineBoundsMinCell.x + lineIndex, polylineBoundsMinCell.z + indexInLine);
                Vector3 cellCenterPosition;

                // Cells with no valid center point are skipped.
                bool validPosition = terrainGrid.GetCellCenterPoint(cell, out cellCenterPosition);

                if(!validPosition) {
                    continue;
                }

                // A cell is used only if its center lies inside the polygon, so cells cut by the
                // edge may be left out.
                bool isInside = MathUtils.IsPointInPolygon(polylinePositions2d, new Vector2(cellCenterPosition.x, cellCenterPosition.z));

                if(!isInside) {
                    continue;
                }

                GenerateObjectAtPosition(objectsPrefabs, objectsToSpawnWeights, cellCenterPosition);
            }
        }
    }

    private void GenerateObjectAtPosition(ObjectToSpawn[] objectsToSpawn, float[] objectsToSpawnWeights, Vector3 position) {

        // Each object is picked again with the shared weights, so a weight of 2 is chosen about
        // twice as often as a weight of 1.
        ObjectToSpawn objectToSpawn = objectsToSpawn.GetRandomItemByWeights(objectsToSpawnWeights);

        Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360.0f, Vector3.up);
        GameObject gameObject = Instantiate(objectToSpawn.prefab, position, rotation) as GameObject;

        // The scale is uniform on all three axes.
        gameObject.transform.localScale = Vector3.one * objectToSpawn.scale.Evaluate(UnityEngine.Random.value * objectToSpawn.scale.keys.Last().time);
        gameObject.transform.parent = transform;
    }
}
