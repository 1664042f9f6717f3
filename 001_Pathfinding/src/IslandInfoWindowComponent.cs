/*
 * Shows an island summary window with three parts: a wind-strength label, two rows of animal
 * pictures (pests and predators) each with coloured range bars drawn between two transforms, and
 * two smell-progress indicators placed on those same lines. SetData with data calls ShowPage,
 * which picks the wind text, destroys everything generated last time, rebuilds both rows and moves
 * the indicators. Generated objects, meshes and materials are tracked in three lists so
 * ClearCurrentPicturesAndBars can destroy them on every redraw, on Clear, on Close and on
 * OnDestroy. Awake sorts the wind entries by ascending maxValue, which ShowPage's threshold search
 * depends on, checks the references and registers the ok button model.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class IslandInfoWindowComponent : MonoBehaviour
{
    public event EventHandler OkClicked;

    [Serializable]
    public class AnimalRangeVisualData
    {
        public CharacterType characterType;

        public GameObject animalPicturePrefab;
    }

    public AnimalRangeVisualData[] animalRangeVisualData;

    public Transform pestsOrigin;

    public Transform predatorsOrigin;

    public Transform predatorsRangeBegin;

    public Transform predatorsRangeEnd;

    public Transform pestsRangeBegin;

    public Transform pestsRangeEnd;

    public Transform fruitsSmellProgressIndicator;

    public Transform animalsSmellProgressIndicator;

    /// <summary>
    /// Gap in the picture origin's local x units between neighbouring pictures. It is added once
    /// between each pair, not at the row ends.
    /// </summary>
    public float animalPicturesMargin = 0.1f;    

    /// <summary>
    /// Vertical offset applied up or down from the bar line, so bars are spread over an upper and a
    /// lower lane.
    /// </summary>
    public float upperLowerBarShift = 0.15f;

    public float barHeight = 0.1f;

    public Material barMaterial;

    [Serializable]
    public class WindStrengthValueText
    {
        public float maxValue;

        public string text;

        public string textKey;
    }

    public WindStrengthValueText[] windStrengthTexts;

    public TextMesh windTextMesh;

    public ControlComponent okButton;

    public string okButtonModelToRegisterName = "IslandInfoWindowOkButtonGUIModel";

    private IIslandInfoWindowData CurrentIslandInfoWindowData { get; set; }

    /// <summary>
    /// Pictures and bars created by GenerateAnimalPictures, destroyed on the next redraw or when
    /// the window is cleared.
    /// </summary>
    private List<GameObject> CurrentPicturesAndBars { get; set; }

    /// <summary>
    /// Runtime meshes and material copies are destroyed explicitly in ClearCurrentPicturesAndBars,
    /// because Unity does not release these objects when their owners are destroyed.
    /// </summary>
    private List<Mesh> GeneratedMeshes { get; set; }

    private List<Material> GeneratedMaterials { get; set; }

    void Awake()
    {
        CurrentPicturesAndBars = new List<GameObject>();
        GeneratedMeshes = new List<Mesh>();
        GeneratedMaterials = new List<Material>();

        // The sort must run before ShowPage, whose search takes the first entry whose maxValue
        // reaches the wind strength.
        Array.Sort(windStrengthTexts, (x, y) => { return Comparer<float>.Default.Compare(x.maxValue, y.maxValue); });

        if (pestsOrigin == null)
        {
            throw new NullReferenceException("pestsOrigin");
        }
        if (predatorsOrigin == null)
        {
            throw new NullReferenceException("predatorsOrigin");
        }
        if(predatorsRangeBegin == null)
        {
            throw new NullReferenceException("predatorsRangeBegin");
        }
        if(predatorsRangeEnd == null)
        {
            throw new NullReferenceException("predatorsRangeEnd");
        }
        if (pestsRangeBegin == null)
        {
            throw new NullReferenceException("pestsRangerBegin");
        }
        if (pestsRangeEnd == null)
        {
            throw new NullReferenceException("pestsRangeEnd");
        }
        if (barMaterial == null)
        {
            throw new NullReferenceException("barMaterial");
        }
        if (fruitsSmellProgressIndicator == null)
        {
            throw new NullReferenceException("fruitsSmellProgressIndicator");
        }
        if (animalsSmellProgressIndicator == null)
        {
            throw new NullReferenceException("animalsSmellProgressIndicator");
        }
        if(windTextMesh == null)
        {
            throw new NullReferenceException("windTextMesh");
        }
        if(String.IsNullOrEmpty(okButtonModelToRegisterName))
        {
            throw new GameException("okButtonModelToRegisterName must not be empty");
        }
        if(okButton == null)
        {
            throw new NullReferenceException("okButton");
        }

        // The ok button gets a registered model and components in the same way as the other
        // windows' buttons.
        GUIModel okButtonModel = new SimpleActionButtonGUIModel(OkAction);
        GameRoot.Instance.GUIModelsManager.RegisterModel(okButtonModelToRegisterName, okButtonModel);
        {
            SimpleGUIModelNameProviderComponent previousButtonGUIModelProvider = okButton.gameObject.AddComponent<SimpleGUIModelNameProviderComponent>();
            previousButtonGUIModelProvider.guiModelName = okButtonModelToRegisterName;

            SimpleActionButtonControlComponent okButtonButton = okButton.gameObject.AddComponent<SimpleActionButtonControlComponent>();
            okButtonButton.registeredGUIModelName = okButtonModelToRegisterName;
        }
    }

    /// <summary>
    /// OkClicked is raised before Close, so handlers run while the window is still active and its
    /// data is still set.
    /// </summary>
    private void OkAction()
    {
        if (OkClicked != null)
        {
            OkClicked(this, EventArgs.Empty);
        }

        Close();
    }

    public void SetData(IIslandInfoWindowData infoWindowData)
    {
        // Null data clears the window, but the window is still activated below and appears empty.
        CurrentIslandInfoWindowData = infoWindowData;
        if (CurrentIslandInfoWindowData == null)
        {
            Clear();
        }
        else
        {
            ShowPage(CurrentIslandInfoWindowData);
        }

        gameObject.SetActive(true);
    }

    private void ShowPage(IIslandInfoWindowData data)
    {
        // Example: with maxValues 1, 3, 5 and wind 2, index 0 fails and index 1 matches, so the
        // result is 1. With wind 7 no entry matches and the last index, 2, remains. An empty array
        // leaves 0, which the length check below guards.
        int windStrengthTextIndex = 0;
        for (int i = 0; i < windStrengthTexts.Length; ++i)
        {
            windStrengthTextIndex = i;
            if(windStrengthTexts[i].maxValue >= data.AverageWindStrength)
            {
                break;
            }
            
            windStrengthTextIndex = i;
        }

        if (windStrengthTexts.Length > 0)
        {
            var windStrength = windStrengthTexts[windStrengthTextIndex];
            windTextMesh.text = !string.IsNullOrEmpty(windStrength.textKey) ? GameRoot.Instance.TextManager.GetText(windStrength.textKey) : windStrength.text;
        }
        else
        {
            windTextMesh.text = String.Empty;
        }

        gameObject.SetActive(true);

        // Destroying the previous generation first stops repeated SetData calls from stacking
        // pictures and bars.
        ClearCurrentPicturesAndBars();

        // Pests and predators are laid out independently, each along its own origin and range
        // transforms.
        GenerateAnimalPictures(pestsOrigin, pestsRangeBegin, pestsRangeEnd, data.PestsData);
        GenerateAnimalPictures(predatorsOrigin, predatorsRangeBegin, predatorsRangeEnd, data.PredatorsData);

        UpdateIndicatorsPositions();
    }

    private void UpdateIndicatorsPositions()
    {
        // ProgressValue linearly interpolates between the range transforms: 0 puts the indicator
        // at the begin transform, 1 at the end, and 0.25 a quarter of the way. The animals
        // indicator uses the predators line and the fruits indicator uses the pests line.
        float animalsValue = GameRoot.Instance.SmellManager.AnimalsSmellIndicatorProgress.ProgressValue;
        Vector3 animalsIndicatorPosition = predatorsRangeBegin.position * (1 - animalsValue) + predatorsRangeEnd.position * animalsValue;
        animalsSmellProgressIndicator.position = animalsIndicatorPosition;

        float fruitsValue = GameRoot.Instance.SmellManager.FruitsSmellIndicatorProgress.ProgressValue;
        Vector3 fruitsIndicatorPosition = pestsRangeBegin.position * (1 - fruitsValue) + pestsRangeEnd.position * fruitsValue;
        fruitsSmellProgressIndicator.position = fruitsIndicatorPosition;
    }

    /// <summary>
    /// Instantiates one picture and one bar for each range entry that has visual data, measuring
    /// the width of each picture. A second pass then lines the pictures up centred on
    /// pictureOrigin. Bars are placed along the line from barsRangeBegin to barsRangeEnd.
    /// </summary>
    private void GenerateAnimalPictures(Transform pictureOrigin, Transform barsRangeBegin, Transform barsRangeEnd, List<IslandInfoWindowData_AnimalRange> data)
    {
        if (pictureOrigin == null)
        {
            throw new ArgumentNullException("origin");
        }

        // The caller's list is sorted in place by NormalizedPosition, so bars are created from
        // left to right along the range.
        data.Sort((x, y) => { return Comparer<float>.Default.Compare(x.NormalizedPosition, y.NormalizedPosition); });

        Vector3 barsBoundsVec = barsRangeEnd.position - barsRangeBegin.position;
        // World distance between the range transforms. A bar's mesh length is NormalizedRange
        // times this value, so 0.25 of an 8-unit line gives 2 units.
        float barLength = barsBoundsVec.magnitude;

        float totalPicturesWidth = 0;
        List<Tuple<GameObject, float>> animalPictures = new List<Tuple<GameObject, float>>(data.Count);
        {
            float lastPositionUpper = 0;
            float lastPositionLower = 0;

            foreach (var animalRange in data)
            {
                AnimalRangeVisualData animalRangeVisual;
                if (!animalRangeVisualData.TryGetValue((x) => x.characterType == animalRange.CharacterType, out animalRangeVisual))
                {
                    Debug.LogWarning("missig CharacterType in AnimalRangeVisualData: " + animalRange.CharacterType);
                    continue;
                }

                if (animalRangeVisual.animalPicturePrefab == null)
                {
                    throw new NullReferenceException("animalPicturePrefab");
                }
                GameObject animalPicture = Instantiate(animalRangeVisual.animalPicturePrefab, Vector3.zero, Quaternion.identity) as GameObject;
                CurrentPicturesAndBars.Add(animalPicture);
                Tuple<GameObject, float> anminalData = new Tuple<GameObject, float>(animalPicture, 0);
                Bounds animalPictureBounds;
                // If no bounds can be found, the width stays 0 and the picture takes up no row
                // space apart from the margins.
                if (animalPicture.transform.CalculateBounds(out animalPictureBounds))
                {
                    anminalData.Item2 = animalPictureBounds.size.x;
                }
                else
                {
                    Debug.Log("not possible to calculate bounds for animalPicturePrefab:" + animalRangeVisual.animalPicturePrefab.name);
                }
                totalPicturesWidth += anminalData.Item2;
                animalPictures.Add(anminalData);

                GameObject bar = new GameObject("IslandInfoBar_" + animalRange.CharacterType);
                CurrentPicturesAndBars.Add(bar);
                bar.transform.parent = barsRangeBegin;
                // The bar starts at NormalizedPosition along the line: 0 is at the begin transform
                // and 1 at the end.
                Vector3 position = barsRangeEnd.position * animalRange.NormalizedPosition + barsRangeBegin.position * (1 - animalRange.NormalizedPosition);
                // The mesh spans 0 to barHeight in y, so subtracting half the height centres the
                // bar on the line before the lane shift.
                position.y += -barHeight * 0.5f;
                // The bar goes to the lower lane when the last lower bar ends before the last
                // upper bar, and to the upper lane otherwise. Example: A (0, 0.3) goes up, since 0
                // < 0 is false, and upper becomes 0.3. B (0.2, 0.2) goes down and lower becomes
                // 0.4. C (0.5, 0.1) goes up, since 0.4 < 0.3 is false.
                if (lastPositionLower < lastPositionUpper)
                {
                    position.y += -upperLowerBarShift;
                    lastPositionLower = animalRange.NormalizedPosition + animalRange.NormalizedRange;
                }
                else
                {
                    position.y += upperLowerBarShift;
                    lastPositionUpper = animalRange.NormalizedPosition + animalRange.NormalizedRange;
                }
                bar.transform.position = position;
                // The bar takes the picture's layer, so both are drawn by the same cameras.
                bar.layer = animalPicture.layer;


                // generate bar mesh
                Mesh barMesh = GenerateRangeBarMesh(animalRange.NormalizedRange * barLength, barHeight);
                GeneratedMeshes.Add(barMesh);

                MeshFilter barMeshFilter = bar.AddOrRetriveComponent<MeshFilter>();
                barMeshFilter.mesh = barMesh;

                MeshRenderer barMeshRenderer = bar.AddOrRetriveComponent<MeshRenderer>();
                // Each bar gets its own copy of barMaterial, so setting its colour leaves the
                // shared asset and the other bars unchanged.
                Material barMat = new Material(barMaterial);
                GeneratedMaterials.Add(barMat);
                barMeshRenderer.material = barMat;

                // The bar colour comes from the shared material of a Renderer found under the
                // picture, which matches the bar to its animal.
                var animalRenderer = animalPicture.transform.FindComponentDown<Renderer>();
                Color animalMaterialColor = animalRenderer.sharedMaterial.color;
                barMat.color = animalMaterialColor;
            }
        }

        // The cursor starts half the row width left of the origin. Example: widths 1 and 2 with
        // margin 0.1 start at -1.55, put the centres at -1.05 and 0.55, and the row spans -1.55 to
        // 1.55.
        float currentPicturePosition = -(totalPicturesWidth + (animalPictures.Count - 1) * animalPicturesMargin) * 0.5f;
        for (int i = 0; i < animalPictures.Count; ++i)
        {
            var data2 = animalPictures[i];

            // The picture is parented first, so the localPosition set next is relative to
            // pictureOrigin.
            data2.Item1.transform.parent = pictureOrigin;
            currentPicturePosition += data2.Item2 * 0.5f;
            data2.Item1.transform.localPosition = new Vector3(currentPicturePosition, 0, 0);
            currentPicturePosition += data2.Item2 * 0.5f + animalPicturesMargin;
        }
    }


    /// <summary>
    /// Builds three quads in the XY plane from x = 0 to length and y = 0 to height: a square
    /// height-by-height cap at each end and a middle strip. Their U coordinates cover the thirds
    /// 0–1/3, 1/3–2/3 and 2/3–1, so the end caps keep their texture proportions and only the middle
    /// third stretches. With length 2 and height 0.1 the pieces span 0–0.1, 0.1–1.9 and 1.9–2. A
    /// length under 2×height makes the middle strip's ends cross.
    /// </summary>
    public Mesh GenerateRangeBarMesh(float length, float height)
    {
        Mesh mesh = new Mesh();
        var vertices = new Vector3[12];
        var uvs = new Vector2[12];
        var triangles = new int[18];

        vertices[0] = new Vector3(0, 0, 0);
        uvs[0] = new Vector2(0, 0);

        vertices[1] = new Vector3(height, 0, 0);
        uvs[1] = new Vector2(1.0f / 3, 0);

        vertices[2] = new Vector3(height, height, 0);
        uvs[2] = new Vector2(1.0f / 3, 1);

        vertices[3] = new Vector3(0, height, 0);
        uvs[3] = new Vector2(0, 1);


        // Each quad has its own four vertices instead of sharing edge vertices with its neighbour,
        // so each quad's UVs are independent.
        vertices[4] = new Vector3(height, 0, 0);
        uvs[4] = new Vector2(1.0f / 3, 0);

        vertices[5] = new Vector3(length - height, 0, 0);
        uvs[5] = new Vector2(2.0f / 3, 0);

        vertices[6] = new Vector3(length - height, height, 0);
        uvs[6] = new Vector2(2.0f / 3, 1);

        vertices[7] = new Vector3(height, height, 0);
        uvs[7] = new Vector2(1.0f / 3, 1);

        vertices[8] = new Vector3(length - height, 0, 0);
        uvs[8] = new Vector2(2.0f / 3, 0);

        vertices[9] = new Vector3(length, 0, 0);
        uvs[9] = new Vector2(1.0f, 0);

        vertices[10] = new Vector3(length, height, 0);
        uvs[10] = new Vector2(1.0f, 1);

        vertices[11] = new Vector3(length - height, height, 0);
        uvs[11] = new Vector2(2.0f / 3, 1);


        // Each quad is two triangles, (a, b, c) and (c, d, a), over its four vertices taken in
        // order.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 2;
        triangles[4] = 3;
        triangles[5] = 0;

        triangles[6] = 4;
        triangles[7] = 5;
        triangles[8] = 6;
        triangles[9] = 6;
        triangles[10] = 7;
        triangles[11] = 4;

        triangles[12] = 8;
        triangles[13] = 9;
        triangles[14] = 10;
        triangles[15] = 10;
        triangles[16] = 11;
        triangles[17] = 8;

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        // Bounds and normals are derived from the vertices and triangles, so both calls must come
        // after those arrays are assigned.
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        return mesh;
    }

    /// <summary>
    /// The order of the three loops does not matter. Each list is emptied after its loop so the
    /// next call does not destroy the same objects again.
    /// </summary>
    private void ClearCurrentPicturesAndBars()
    {
        foreach (var pictureOrBar in CurrentPicturesAndBars)
        {
            pictureOrBar.Destroy();
        }
        CurrentPicturesAndBars.Clear();

        foreach (var mesh in GeneratedMeshes)
        {
            Destroy(mesh);
        }
        GeneratedMeshes.Clear();

        foreach (var material in GeneratedMaterials)
        {
            Destroy(material);
        }
        GeneratedMaterials.Clear();
    }

    private void Clear()
    {
        ClearCurrentPicturesAndBars();

        CurrentIslandInfoWindowData = null;
        windTextMesh.text = String.Empty;
    }

    public void Close()
    {
        Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Also clears on destruction, so generated meshes and materials are not left behind when the
    /// window object goes away.
    /// </summary>
    void OnDestroy()
    {
        Clear();
    }
}
