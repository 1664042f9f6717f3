/*
 * Builds a tooltip panel from a caption, a two-part cost block, a requirements list and an
 * information line, stacks the visible parts vertically, and draws a bordered background mesh
 * behind them. SetToolTipData is the entry point. It copies the data into fields, re-subscribes to
 * fulfilment changes of the technology's prerequisite conditions and of the extra conditions, and
 * calls UpdateToolTip. UpdateToolTip regenerates text, restacks elements, toggles visibility,
 * measures bounds and rebuilds the mesh. The vertical gaps between parts are measured once in
 * Awake from the prefab's authored layout, before any update moves them. Every condition change
 * reruns the whole update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ToolTipComponent : IToolTipComponent
{
    /// <summary>
    /// When true, UpdateToolTipContent overwrites hasCost, hasRequirements and hasInfo from the
    /// generated text, so the data's flags can be overridden on every update.
    /// </summary>
    public bool autoHideEmptyRegions = false;

    /// <summary>
    /// The border flags here and below choose whether a region's top and bottom background bands
    /// use the bordered InnerTop/InnerBottom atlas rows or plain Space rows. The first region's top
    /// is always Top and the last region's bottom is always Bottom, whatever its flag.
    /// </summary>
    public bool costHasBorder;
    public bool infoHasBorder;
    public TextMesh caption;
    public bool captionTextFromTechnology;
    /// <summary>
    /// The cost texts are measured and aligned through their parent transforms, so each parent is
    /// treated as one cost group.
    /// </summary>
    public TextMesh costBioMass;
    public TextMesh costGems;
    public Transform costBlockTransform;
    public TextMesh requirements;
    public TechnologyName technologyName;
    public TextMesh info;
    /// <summary>
    /// These three flags are overwritten by every SetToolTipData call and, with
    /// autoHideEmptyRegions, again on each update. They decide which regions are stacked, shown and
    /// enclosed by the background.
    /// </summary>
    public bool hasCost = true;
    public bool hasRequirements = true;
    public bool hasInfo = true;
    public bool captionHasBorder = true;
    public bool requirementsHasBorder = true;

    public string captionText = "caption";
    public string captionTextKey = string.Empty;
    public float leftCostMargin = 0.1f;
    public float rightCostMargin = 0.1f;
    /// <summary>
    /// Composite format strings that receive the value as {0}. A cost pair is chosen per cost by
    /// its fulfilment, and a requirement pair per condition.
    /// </summary>
    public string fulfilledCostFormat = "<color=black>{0}</color>";
    public string noFulfilledCostFormat = "<color=red>{0}</color>";
    public string fulfilledRequirementFormat = "<color=blue>{0}</color>";
    public string noFulfilledRequirementFormat = "<color=red>{0}</color>";
    public string infoText = "Information";
    public string infoTextKey = string.Empty;
    public bool infoTextFromTechnology = true;
    public string informationFormat = "<color=black>{0}</color>";
    /// <summary>
    /// Height of each region's top and bottom background band and width of the left and right
    /// corner columns of the mesh. Caption and requirements bounds are also grown by it before the
    /// background is laid out.
    /// </summary>
    public float borderCellSize = 0.11f;
    /// <summary>
    /// Total amount added to the background's width, so the default 0.2 widens each side by 0.1.
    /// </summary>
    public float horizontalPadding = 0.2f;

    /// <summary>
    /// Each value is also the atlas row read by GetUVCords. Multiplying the row by 0.2 selects one
    /// of five equal bands of the texture's v range.
    /// </summary>
    enum ToolTipBackgroundRow
    {
        Top = 0,
        InnerTop = 1,
        Space = 2,
        InnerBottom = 3,
        Bottom = 4
    }

    /// <summary>
    /// One horizontal band of the background between minY and maxY, drawn with the atlas row given
    /// by rowType.
    /// </summary>
    struct BackgroundSegment
    {
        public ToolTipBackgroundRow rowType;
        public float maxY;
        public float minY;
    }

    /// <summary>
    /// Bounds is settable because UpdateBackgroundMesh lowers a region's top where it overlaps the
    /// region above.
    /// </summary>
    public class RegionData
    {
        public RegionData(Bounds bounds, bool hasBorder)
        {
            Bounds = bounds;
            HasBorder = hasBorder;
        }

        public Bounds Bounds
        {
            get;
            set;
        }

        public bool HasBorder
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each gap is stored as the next element's top y minus this element's bottom y, so it is
    /// negative when there is space between them. All three are measured once in
    /// GetherPositioningInfo.
    /// </summary>
    private float CaptionBottomToNextDist
    {
        get;
        set;
    }

    private float CostsBottomToNextDist
    {
        get;
        set;
    }

    /// <summary>
    /// Horizontal gap between the biomass and gems cost groups; it is used only for the cost
    /// block's minimum width.
    /// </summary>
    private float CostsInnerMargin
    {
        get;
        set;
    }

    private float RequirementsBottomToNextDist
    {
        get;
        set;
    }

    /// <summary>
    /// Created on the first UpdateBackgroundMesh and reused afterwards; destroyed in
    /// OnDestroyInDestroyable.
    /// </summary>
    private Mesh BackgroundMesh
    {
        get;
        set;
    }

    public List<ICondition> AdditionalConditions
    {
        get;
        protected set;
    }

    /// <summary>
    /// Holds exactly the conditions this component subscribed to, so DeregisterConditions removes
    /// those handlers even after the technology or the additional conditions change.
    /// </summary>
    private List<ICondition> RegisteredConditions
    {
        get;
        set;
    }

    private ToolTipData CurrentToolTipData
    {
        get;
        set;
    }

    /// <summary>
    /// The lists must exist before RegisterConditions or SetToolTipData read them. The text
    /// references are checked up front because every update measures them.
    /// </summary>
    private void Awake()
    {
        RegisteredConditions = new List<ICondition>();
        AdditionalConditions = new List<ICondition>();

        if (caption == null) throw new NullReferenceException("caption");
        if (costBioMass == null) throw new NullReferenceException("costBioMass");
        if (costGems == null) throw new NullReferenceException("costGems");
        if (requirements == null) throw new NullReferenceException("requirements");
        if (info == null) throw new NullReferenceException("info");
        if (costBlockTransform == null) throw new NullReferenceException("costBlockTransform");

        GetherPositioningInfo();
        DeregisterConditions();
        RegisterConditions();
    }

    /// <summary>
    /// Builds initial data from the inspector fields with no additional conditions, so the tooltip
    /// renders even if no caller supplies data.
    /// </summary>
    private void Start()
    {
        ToolTipData toolTipData = new ToolTipData(
           captionText, captionTextKey, captionTextFromTechnology, 
           infoText, infoTextKey, infoTextFromTechnology, 
           technologyName, new ICondition[0]);

        SetToolTipData(toolTipData);
    }

    /// <summary>
    /// Gaps come from current bounds. For example, a caption bottom at y 1.2 and a biomass group
    /// top at 1.0 give CaptionBottomToNextDist = -0.2. CostsInnerMargin is the gems group's left
    /// edge minus the biomass group's right edge.
    /// </summary>
    private void GetherPositioningInfo()
    {
        Bounds captionBounds;
        ObjectUtils.CalculateBounds(caption.transform, out captionBounds);

        Bounds costBlockBounds;
        ObjectUtils.CalculateBounds(costBlockTransform, out costBlockBounds);
        Bounds costBioMassBounds;
        ObjectUtils.CalculateBounds(costBioMass.transform.parent, out costBioMassBounds);
        Bounds costGemsBounds;
        ObjectUtils.CalculateBounds(costGems.transform.parent, out costGemsBounds);

        Bounds requirementsBounds;
        ObjectUtils.CalculateBounds(requirements.transform, out requirementsBounds);

        Bounds infoBounds;
        ObjectUtils.CalculateBounds(info.transform, out infoBounds);

        CaptionBottomToNextDist = costBioMassBounds.max.y - captionBounds.min.y;
        CostsBottomToNextDist = requirementsBounds.max.y - costBlockBounds.min.y;
        RequirementsBottomToNextDist = infoBounds.max.y - requirementsBounds.min.y;
        CostsInnerMargin = costGemsBounds.min.x - costBioMassBounds.max.x;
    }

    /// <summary>
    /// Initialize runs on the data before its values replace the component's fields. The additional
    /// conditions are copied before re-registering because RegisterConditions reads
    /// AdditionalConditions and technologyName.
    /// </summary>
    public override void SetToolTipData(ToolTipData toolTipData)
    {
        toolTipData.Initialize();

        CurrentToolTipData = toolTipData;
        hasCost = toolTipData.HasCost;
        hasRequirements = toolTipData.HasRequirements;
        hasInfo = toolTipData.HasInfo;

        captionTextFromTechnology = toolTipData.CaptionTextFromTechnology;
        captionText = toolTipData.Caption;
        captionTextKey = toolTipData.captionKey;

        infoTextFromTechnology = toolTipData.InformationTextFromTechnology;
        infoText = toolTipData.Information;
        infoTextKey = toolTipData.informationKey;

        technologyName = toolTipData.TechnologyName;

        // Conditions are replaced, so each call keeps only this data's conditions.
        AdditionalConditions.Clear();
        AdditionalConditions.AddRange(toolTipData.AdditionalConditions);

        // Deregistering first keeps a condition from being subscribed twice, which would run
        // UpdateToolTip twice per change.
        DeregisterConditions();
        RegisterConditions();
        UpdateToolTip();
    }

    /// <summary>
    /// Bounds of the whole tooltip object; ToolTipDisplayerComponent places its anchor point from
    /// them.
    /// </summary>
    public override Bounds GetToolTipBounds()
    {
        Bounds bounds;

        ObjectUtils.CalculateBounds(gameObject.transform, out bounds, true);

        return bounds;
    }

    /// <summary>
    /// When the technology has no prerequisites, this returns before subscribing anything,
    /// including the additional conditions. Otherwise each listed condition rebuilds the tooltip
    /// when its fulfilment changes.
    /// </summary>
    private void RegisterConditions()
    {
        TechnologyPrerequisites prerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName);

        if (prerequisites == null)
            return;

        RegisteredConditions.AddRange(prerequisites.Conditions);
        RegisteredConditions.AddRange(AdditionalConditions);

        foreach (ICondition condition in RegisteredConditions)
            condition.IsFulfilled.ValueChanged += ConditionIsFulfilled_ValueChanged;
    }

    private void DeregisterConditions()
    {
        foreach (ICondition condition in RegisteredConditions)
            condition.IsFulfilled.ValueChanged -= ConditionIsFulfilled_ValueChanged;

        RegisteredConditions.Clear();
    }

    private void CostIsFullfilled_ValueChanged(object sender, EventArgs args)
    {
        UpdateToolTip();
    }

    /// <summary>
    /// A fulfilment change can alter colours, requirement lines and, with autoHideEmptyRegions,
    /// which regions exist, so the whole tooltip is rebuilt.
    /// </summary>
    private void ConditionIsFulfilled_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateToolTip();
    }

    /// <summary>
    /// Lists the visible elements from top to bottom, each paired with the gap it keeps to the
    /// element below. The caption stays put and each following element is moved against the one
    /// above it, which has already been moved. When a region is hidden, the gap of the element
    /// above is reused; with no cost, requirements sit CaptionBottomToNextDist below the caption.
    /// Info is always last, so its 0 gap is never read.
    /// </summary>
    private void UpdateElementsPositions()
    {
        List<Transform> transforms = new List<Transform>();
        List<float> distances = new List<float>();

        transforms.Add(caption.transform);
        distances.Add(CaptionBottomToNextDist);
        
        if (hasCost)
        {
            transforms.Add(costBlockTransform);
            distances.Add(CostsBottomToNextDist);
        }

        if (hasRequirements)
        {
            transforms.Add(requirements.transform);
            distances.Add(RequirementsBottomToNextDist);
        }

        if (hasInfo)
        {
            transforms.Add(info.transform);
            distances.Add(0.0f);
        }

        for (int i = 1; i < transforms.Count; i++)
        {
            SetLowerElementPosition(transforms[i - 1], transforms[i], distances[i - 1]);
        }
    }

    /// <summary>
    /// Moves only the lower element vertically until its top minus the upper element's bottom
    /// equals targetDistance. For example, a target of -0.05 with the upper bottom at 1.2 and the
    /// lower top at 1.0 gives a distance of -0.2 and a shift of 0.15, so the lower top ends at
    /// 1.15.
    /// </summary>
    private void SetLowerElementPosition(Transform upperElement, Transform lowerElement, float targetDistance)
    {
        Bounds upperBounds;
        ObjectUtils.CalculateBounds(upperElement, out upperBounds);

        Bounds lowerBounds;
        ObjectUtils.CalculateBounds(lowerElement, out lowerBounds);

        float elementsDistance = lowerBounds.max.y - upperBounds.min.y;
        float shift = targetDistance - elementsDistance;

        lowerElement.transform.Translate(Vector3.up * shift);
    }

    /// <summary>
    /// Text is written before anything is positioned because bounds depend on the rendered text.
    /// Cost visibility comes from GenerateCostText's result; requirements and info visibility come
    /// from whether their text is empty.
    /// </summary>
    private void UpdateToolTipContent()
    {
        caption.text = GenerateCaptionText();

        string costBioMassTextString;
        string costGemsTextString;

        bool showCost = GenerateCostText(out costBioMassTextString, out costGemsTextString);
        costBioMass.text = costBioMassTextString;
        costGems.text = costGemsTextString;

        if (autoHideEmptyRegions)
            hasCost = showCost;

        requirements.text = GenerateRequirementsText();

        if (autoHideEmptyRegions)
        {
            bool showRequirements = !string.IsNullOrEmpty(requirements.text);
            hasRequirements = showRequirements;
        }

        info.text = GenerateInformationText();

        if (autoHideEmptyRegions)
        {
            bool showInfo = !string.IsNullOrEmpty(info.text);
            hasInfo = showInfo;
        }
    }

    /// <summary>
    /// Hidden elements are still repositioned, but they are left out of the background and its
    /// width.
    /// </summary>
    private void UpdateElementsVisibility()
    {
        this.costBlockTransform.gameObject.SetActive(hasCost);
        this.requirements.gameObject.SetActive(hasRequirements);
        this.info.gameObject.SetActive(hasInfo);
    }

    /// <summary>
    /// The order is needed: content sets the hasX flags and text sizes, positioning needs both, and
    /// the background is measured only after elements have moved. Bounds.Expand grows the total
    /// size, so caption and requirements gain half of borderCellSize on each side. Info only
    /// extends a full borderCellSize downward, and the cost block is not padded.
    /// </summary>
    private void UpdateToolTip()
    {
        UpdateToolTipContent();
        UpdateElementsPositions();
        UpdateElementsVisibility();

        Bounds captionBounds;
        ObjectUtils.CalculateBounds(caption.transform, out captionBounds);
        captionBounds.Expand(new Vector3(1f, 1f, 0f) * borderCellSize);

        Bounds requirementsBounds;
        ObjectUtils.CalculateBounds(requirements.transform, out requirementsBounds);
        requirementsBounds.Expand(new Vector3(1f, 1f, 0f) * borderCellSize);

        Bounds costBioMassBounds;
        ObjectUtils.CalculateBounds(costBioMass.transform.parent, out costBioMassBounds);
        Bounds costGemsBounds;
        ObjectUtils.CalculateBounds(costGems.transform.parent, out costGemsBounds);
        Bounds costBlockBounds;
        ObjectUtils.CalculateBounds(costBlockTransform, out costBlockBounds);

        Bounds infoBounds;
        ObjectUtils.CalculateBounds(info.transform, out infoBounds);
        infoBounds.min -= new Vector3(0f, borderCellSize, 0f);

        Bounds parentBounds = captionBounds;

        if (hasCost)
            parentBounds.Encapsulate(costBlockBounds);

        if (hasRequirements)
            parentBounds.Encapsulate(requirementsBounds);

        if (hasInfo)
            parentBounds.Encapsulate(infoBounds);

        parentBounds.Expand(new Vector3(horizontalPadding, 0f, 0f));

        // minWidth is compared with extents, so it is half of left margin + biomass width + inner
        // gap + gems width + right margin. With margins of 0.1, two groups 0.4 wide and a gap of
        // 0.2, minWidth is 0.6 and the panel is at least 1.2 wide. Setting extents keeps the
        // centre fixed.
        if (hasCost)
        {
            float minWidth = leftCostMargin * 0.5f + rightCostMargin * 0.5f + costBioMassBounds.extents.x + costGemsBounds.extents.x + CostsInnerMargin * 0.5f;
            if (parentBounds.extents.x < minWidth)
            {
                Vector3 extents = parentBounds.extents;
                extents.x = minWidth;
                parentBounds.extents = extents;
            }

            // The cost groups are pinned inside the panel's edges only after its final width is
            // known.
            AlignLeft(parentBounds, costBioMass.gameObject.transform.parent, leftCostMargin);
            AlignRight(parentBounds, costGems.gameObject.transform.parent, rightCostMargin);
        }

        // Insertion order does not matter here because UpdateBackgroundMesh sorts the regions.
        List<RegionData> regions = new List<RegionData>();
        regions.Add(new RegionData(captionBounds, captionHasBorder));

        if (hasCost)
            regions.Add(new RegionData(costBlockBounds, costHasBorder));

        if (hasRequirements)
            regions.Add(new RegionData(requirementsBounds, requirementsHasBorder));

        if (hasInfo)
            regions.Add(new RegionData(infoBounds, infoHasBorder));

        UpdateBackgroundMesh(parentBounds, regions.ToArray());
    }

    /// <summary>
    /// Sorts the regions top first by their top edge. A region overlapping the one above has its
    /// top lowered to that region's bottom. Trimmed bounds are written back, so each later
    /// comparison uses the trimmed values.
    /// </summary>
    private void UpdateBackgroundMesh(Bounds parentBounds, RegionData[] regions)
    {
        Array.Sort(regions, (r1, r2) =>
        {
            return -Comparer<float>.Default.Compare(r1.Bounds.max.y, r2.Bounds.max.y);
        });

        for (int i = 0; i < regions.Length - 1; i++)
        {
            RegionData region = regions[i];

            if (region.Bounds.min.y < regions[i + 1].Bounds.max.y)
            {
                Bounds bounds = regions[i + 1].Bounds;
                Vector3 min = bounds.min;
                Vector3 max = bounds.max;
                max.y = regions[i].Bounds.min.y;

                bounds.SetMinMax(min, max);

                regions[i + 1].Bounds = bounds;
            }
        }

        if (BackgroundMesh == null)
        {
            BackgroundMesh = new Mesh();
            MeshFilter meshFilter = ObjectUtils.AddOrRetriveComponent<MeshFilter>(gameObject);
            meshFilter.mesh = BackgroundMesh;
        }

        BackgroundMesh.Clear();
        
        // Each region emits a top band, a middle Space band and a bottom band, each border band
        // borderCellSize high. Each region after the first also gets a Space band filling the gap
        // up to the previous region's bottom, so n regions give 4n − 1 bands.
        List<BackgroundSegment> segments = new List<BackgroundSegment>();

        for (int i = 0; i < regions.Length; ++i)
        {
            bool border = regions[i].HasBorder;
            Bounds currBounds = regions[i].Bounds;

            BackgroundSegment segment;
            segment.maxY = currBounds.max.y;
            segment.minY = currBounds.max.y - borderCellSize;
            if (i == 0)
                segment.rowType = ToolTipBackgroundRow.Top;
            else
                segment.rowType = border ? ToolTipBackgroundRow.InnerTop : ToolTipBackgroundRow.Space;

            segments.Add(segment);

            if (i > 0)
            {
                // At this point the last entry is this region's top band and the entry before it
                // is the previous region's bottom band.
                segment.maxY = segments[segments.Count - 2].minY;
                segment.minY = segments[segments.Count - 1].maxY;
                segment.rowType = ToolTipBackgroundRow.Space;
                segments.Add(segment);
            }

            segment.maxY = currBounds.max.y - borderCellSize;
            segment.minY = currBounds.min.y + borderCellSize;
            segment.rowType = ToolTipBackgroundRow.Space;
            segments.Add(segment);

            segment.maxY = currBounds.min.y + borderCellSize;
            segment.minY = currBounds.min.y;

            if (i == regions.Length - 1)
                segment.rowType = ToolTipBackgroundRow.Bottom;
            else
                segment.rowType = border ? ToolTipBackgroundRow.InnerBottom : ToolTipBackgroundRow.Space;

            segments.Add(segment);
        }

        // Band heights were computed in world y; subtracting the object's world y turns them into
        // local mesh coordinates. Only y is converted, and x is centred on the local origin.
        float parentOffset = gameObject.transform.position.y;

        for (int i = 0; i < segments.Count; i++)
        {
            BackgroundSegment segment = segments[i];

            segment.maxY -= parentOffset;
            segment.minY -= parentOffset;

            segments[i] = segment;
        }

        List<Vector3> verts = new List<Vector3>(BackgroundMesh.vertexCount);
        List<Vector2> uvs = new List<Vector2>(BackgroundMesh.vertexCount);
        List<int> tris = new List<int>(BackgroundMesh.triangles.Length);

        for(int i = 0; i < segments.Count; ++i)
        {
            BackgroundSegment segment = segments[i];
            // Every row spans the full panel width, twice the parent bounds' half-width.
            AddRow(segment.rowType, segment.maxY, segment.minY, parentBounds.extents.x * 2f, verts, uvs, tris);
        }

        BackgroundMesh.vertices = verts.ToArray();
        BackgroundMesh.uv = uvs.ToArray();
        BackgroundMesh.triangles = tris.ToArray();
        BackgroundMesh.RecalculateBounds();
    }

    // Adds vertices, uvs and triangles for one row
    private void AddRow(ToolTipBackgroundRow rowType, float maxY, float minY, float width, List<Vector3> verts, List<Vector2> uvs, List<int> tris)
    {
        // Splits the row into three cells: a left corner borderCellSize wide, a stretched middle
        // and a right corner. bottomVertexXCoords holds each cell's left x and topVertexXCoords
        // its right x. For example, width 1.0 and cell size 0.11 give cells spanning -0.5..-0.39,
        // -0.39..0.39 and 0.39..0.5.
        float halfWidth = width / 2f;

        float[] bottomVertexXCoords = new float[] { -halfWidth, -halfWidth + borderCellSize, halfWidth - borderCellSize };
        float[] topVertexXCoords = new float[] { bottomVertexXCoords[1], bottomVertexXCoords[2], halfWidth };

        for (int cellIndex = 0; cellIndex < 3; ++cellIndex)
        {
            Vector3[] cellVerts = new Vector3[]
            {
                new Vector3(bottomVertexXCoords[cellIndex], minY, 0f),
                new Vector3(topVertexXCoords[cellIndex], minY, 0f),
                new Vector3(topVertexXCoords[cellIndex], maxY, 0f),
                new Vector3(bottomVertexXCoords[cellIndex], maxY, 0f)
            };

            Vector2[] cellUVs = GetUVCords(rowType, cellIndex);

            int vertsCount = verts.Count;
            int trisCount = tris.Count;

            // Each quad's vertices run left-bottom, right-bottom, right-top, left-top, so
            // triangles (0,1,3) and (1,2,3) cover it. Indices are offset by the vertices already
            // added.
            int[] cellTris = new int[]
            {
                vertsCount,
                vertsCount + 1,
                vertsCount + 3,
                vertsCount + 1,
                vertsCount + 2,
                vertsCount + 3,
            };

            verts.AddRange(cellVerts);
            uvs.AddRange(cellUVs);
            tris.AddRange(cellTris);
        }
    }

    /// <summary>
    /// The column is the cell index (left, middle, right) and the row is the row type, selecting
    /// one of 3×5 equal atlas tiles.
    /// </summary>
    private Vector2[] GetUVCords(ToolTipBackgroundRow rowType, int position)
    {
        int u = position;
        int v = (int)rowType;

        return GetUVCords(u, v);
    }

    /// <summary>
    /// For example, row InnerTop (1) and the right cell (2) give u 0.667–1.0 and v 0.2–0.4. The
    /// quad's bottom vertices take the higher v and its top vertices the lower v.
    /// </summary>
    private Vector2[] GetUVCords(int u, int v)
    {
        return new Vector2[]
        {
            new Vector2(u * 0.333333333f, (v + 1) * 0.2f),
            new Vector2((u + 1) * 0.333333333f, (v + 1) * 0.2f),
            new Vector2((u + 1) * 0.333333333f, v * 0.2f),
            new Vector2(u * 0.333333333f, v * 0.2f)
        };
    }

    /// <summary>
    /// Moves the target horizontally so its left edge sits margin inside the parent's left edge;
    /// AlignRight mirrors this against the right edge.
    /// </summary>
    private void AlignLeft(Bounds parentBounds, Transform target, float margin)
    {
        Bounds targetBounds;
        ObjectUtils.CalculateBounds(target, out targetBounds);

        float shift = parentBounds.min.x - targetBounds.min.x;

        Vector3 position = target.position;
        position.x += shift + margin;

        target.position = position;
    }

    private void AlignRight(Bounds parentBounds, Transform target, float margin)
    {
        Bounds targetBounds;
        ObjectUtils.CalculateBounds(target, out targetBounds);

        float shift = parentBounds.max.x - targetBounds.max.x;

        Vector3 position = target.position;
        position.x += shift - margin;

        target.position = position;
    }

    /// <summary>
    /// Writes the technology's prerequisite conditions, then the additional ones, one line each,
    /// coloured by fulfilment. A condition appears only if it implements IConditionText, its
    /// ShowCondition is true and its text is non-empty. Without prerequisites the result is empty
    /// even when additional conditions exist. Trailing newline characters are trimmed so no empty
    /// last line is rendered.
    /// </summary>
    private string GenerateRequirementsText()
    {
        TechnologyPrerequisites prerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName);

        if (prerequisites == null)
            return string.Empty;

        StringBuilder builder = new StringBuilder();

        foreach (ICondition condition in prerequisites.Conditions)
        {
            IConditionText conditionText = condition as IConditionText;

            if (conditionText == null || !conditionText.ShowCondition)
                continue;

            string format = conditionText.IsFulfilled.Value ? fulfilledRequirementFormat : noFulfilledRequirementFormat;

            string conditionTextString = conditionText.GetText();

            if (!string.IsNullOrEmpty(conditionTextString))
            {
                builder.AppendLine(string.Format(format, conditionTextString));
            }
        }

        foreach(ICondition condition in AdditionalConditions)
        {
            IConditionText conditionText = condition as IConditionText;

            if (conditionText == null || !conditionText.ShowCondition)
                continue;

            string format = conditionText.IsFulfilled.Value ? fulfilledRequirementFormat : noFulfilledRequirementFormat;

            string conditionTextString = conditionText.GetText();

            if (!string.IsNullOrEmpty(conditionTextString))
            {
                builder.AppendLine(string.Format(format, conditionTextString));
            }
        }

        return builder.ToString().TrimEnd(System.Environment.NewLine.ToCharArray());
    }

    /// <summary>
    /// Returns whether a biomass or gems cost exists; both texts are filled either way. A missing
    /// cost or a count of 0 shows "--", and a missing cost uses the fulfilled format. Only the
    /// first cost of each kind is read.
    /// </summary>
    private bool GenerateCostText(out string bioMassText, out string gemsText)
    {
        bioMassText = "--";
        gemsText = "--";

        TechnologyPrerequisites prerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName);

        if (prerequisites == null)
        {
            bioMassText = string.Format(fulfilledCostFormat, bioMassText);
            gemsText = string.Format(fulfilledCostFormat, gemsText);
            return false;
        }

        ICost[] costs = prerequisites.FindCosts();

        BioMassCost bioMassCost = costs.FirstOrDefault( x => x is BioMassCost) as BioMassCost;
        int bioMassCount = bioMassCost != null ? bioMassCost.BioMassCountCost : 0;

        string bioMassFormat;

        if (bioMassCost == null || bioMassCost.IsFulfilled.Value)
            bioMassFormat = fulfilledCostFormat;
        else
            bioMassFormat = noFulfilledCostFormat;

        bioMassText = bioMassCount == 0 ? "--" : bioMassCount.ToString();
        bioMassText = string.Format(bioMassFormat, bioMassText);

        GemsCost gemsCost = costs.FirstOrDefault( x => x is GemsCost) as GemsCost;
        int gemsCount = gemsCost != null ? gemsCost.GemsCountCost : 0;

        string gemsFormat;

        if (gemsCost == null || gemsCost.IsFulfilled.Value)
            gemsFormat = fulfilledCostFormat;
        else
            gemsFormat = noFulfilledCostFormat;

        gemsText = gemsCount == 0 ? "--" : gemsCount.ToString();
        gemsText = string.Format(gemsFormat, gemsText);

        if (gemsCost == null && bioMassCost == null)
            return false;

        return true;
    }

    /// <summary>
    /// Reads CurrentToolTipData, which SetToolTipData assigns.
    /// </summary>
    private string GenerateCaptionText()
    {
        string caption = CurrentToolTipData.Caption;

        return caption;
    }

    private string GenerateInformationText()
    {
        string infoString = CurrentToolTipData.Information;
        infoString = string.Format(informationFormat, infoString);

        return infoString;
    }

    /// <summary>
    /// Unsubscribing stops conditions from calling into this tooltip after it is gone. The mesh
    /// created at runtime is destroyed explicitly because destroying the game object does not free
    /// it.
    /// </summary>
    protected override void OnDestroyInDestroyable()
    {
        base.OnDestroyInDestroyable();

        DeregisterConditions();

        if (BackgroundMesh != null)
            GameObject.Destroy(BackgroundMesh);

        GameObject.Destroy(this.gameObject);
    }
}
