/*
 * Builds a tooltip whose caption sits on a background mesh generated in code. SetToolTipData
 * initializes the data, writes its caption into the TextMesh and measures the caption bounds. It
 * then rebuilds the mesh as a stack of horizontal rows, each split into left, middle and right
 * quads. UVs come from a three-column by five-row atlas: the column is chosen by quad position and
 * the row by ToolTipBackgroundRow. The mesh is created on the first update and destroyed along
 * with the game object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToolTipSimpleComponent : IToolTipComponent
{
    /// <summary>
    /// Declaration order matters: the numeric value is the atlas row index, so Top samples UV v
    /// 0–0.2 and Bottom samples 0.8–1.
    /// </summary>
    private enum ToolTipBackgroundRow
    {
        Top,
        InnerTop,
        Space,
        InnerBottom,
        Bottom
    }

    /// <summary>
    /// Vertical span of one background row, first in world y and then shifted to mesh-local y.
    /// </summary>
    private struct BackgroundSegment
    {
        public ToolTipBackgroundRow rowType;
        public float maxY;
        public float minY;
    }

    public TextMesh caption;
    public string captionText = "caption";
    public string captionTextKey = string.Empty;

    public float borderCellSize = 0.1f;
    public float margin = 0.1f;

    private Mesh BackgroundMesh { get; set; }
    private ToolTipData CurrentToolTipData { get; set; }

    private void Awake()
    {
        if (caption == null)
        {
            throw new NullReferenceException("caption");
        }

        // Default data built from the inspector caption, so the tooltip has text and a background
        // before any outside SetToolTipData call.
        ToolTipData tmp_ttd = new ToolTipData(captionText, captionTextKey, false, string.Empty, string.Empty, false, TechnologyName.undefined, new ICondition[0]);

        this.SetToolTipData(tmp_ttd);
    }

    public override void SetToolTipData(ToolTipData toolTipData)
    {
        toolTipData.Initialize();

        this.CurrentToolTipData = toolTipData;
        this.UpdateToolTip();
    }

    public override Bounds GetToolTipBounds()
    {
        Bounds result;
        ObjectUtils.CalculateBounds(this.transform, out result);

        return result;
    }

    private void UpdateToolTip()
    {
        this.caption.text = this.GenerateCaptionText();

        Bounds captionBounds;
        ObjectUtils.CalculateBounds(this.caption.transform, out captionBounds);

        // Zero-size bounds at the caption centre, once encapsulated, equal the caption bounds;
        // Expand then adds margin to the total width, half on each side, and leaves the height
        // unchanged.
        Bounds parentBounds = new Bounds(captionBounds.center, Vector3.zero);
        parentBounds.Encapsulate(captionBounds);

        parentBounds.Expand(new Vector3(margin, 0f, 0f));

        // Only the x extent of parentBounds is used afterwards, as the row width; heights come
        // from the regions.
        this.UpdateBackgroundMesh(parentBounds, new Bounds[] { captionBounds });
    }

    private void UpdateBackgroundMesh(Bounds parentBounds, Bounds[] regions)
    {
        // The mesh is created once and assigned to a MeshFilter that is added if missing; later
        // updates overwrite its arrays.
        if (this.BackgroundMesh == null)
        {
            this.BackgroundMesh = new Mesh();
            MeshFilter mf = ObjectUtils.AddOrRetriveComponent<MeshFilter>(this.gameObject);
            mf.mesh = this.BackgroundMesh;
        }

        // One region yields Top, Space, Bottom. With two regions, the first gives Top, Space,
        // InnerBottom and the second adds a gap Space, InnerTop, Space, Bottom.
        List<BackgroundSegment> maxList = new List<BackgroundSegment>();

        for (int i = 0; i < regions.Length; i++)
        {
            var region = regions[i];
            BackgroundSegment bgSegment;
            if (i > 0)
            {
                // The gap runs from the previous row's bottom edge down to this region's top
                // border, so regions must be ordered top to bottom.
                bgSegment.maxY = maxList[maxList.Count - 1].minY;
                bgSegment.minY = region.max.y + borderCellSize;
                bgSegment.rowType = ToolTipBackgroundRow.Space;
                maxList.Add(bgSegment);
            }

            // Border rows are borderCellSize tall: a caption spanning y 1 to 2 with border 0.1
            // gives rows 2.1–2, 2–1 and 1–0.9.
            bgSegment.maxY = region.max.y + borderCellSize;
            bgSegment.minY = region.max.y;
            bgSegment.rowType = i == 0 ? ToolTipBackgroundRow.Top : ToolTipBackgroundRow.InnerTop;
            maxList.Add(bgSegment);

            bgSegment.maxY = region.max.y;
            bgSegment.minY = region.min.y;
            bgSegment.rowType = ToolTipBackgroundRow.Space;
            maxList.Add(bgSegment);

            bgSegment.maxY = region.min.y;
            bgSegment.minY = region.min.y - borderCellSize;
            bgSegment.rowType = (i == (regions.Length - 1)) ? ToolTipBackgroundRow.Bottom : ToolTipBackgroundRow.InnerBottom;
            maxList.Add(bgSegment);
        }

        // Rows are shifted by the object's world y to become mesh-local; x needs no shift because
        // each row is built centred on zero.
        float tmp_dy = base.gameObject.transform.position.y;
        for (int i = 0; i < maxList.Count; i++)
        {
            var region = maxList[i];

            region.maxY -= tmp_dy;
            region.minY -= tmp_dy;

            maxList[i] = region;
        }

        // Capacities taken from the previous mesh only pre-size the lists.
        List<Vector3> verts = new List<Vector3>(this.BackgroundMesh.vertexCount);
        List<Vector2> uvs = new List<Vector2>(this.BackgroundMesh.vertexCount);
        List<int> tris = new List<int>(this.BackgroundMesh.triangles.Length);

        for (int i = 0; i < maxList.Count; i++)
        {
            var region = maxList[i];
            this.AddRow(region.rowType, region.maxY, region.minY, parentBounds.extents.x * 2f, verts, uvs, tris);
        }

        this.BackgroundMesh.vertices = verts.ToArray();
        this.BackgroundMesh.uv = uvs.ToArray();
        this.BackgroundMesh.triangles = tris.ToArray();
    }

    private void AddRow(ToolTipBackgroundRow rowType, float maxY, float minY, float width, List<Vector3> verts, List<Vector2> uvs, List<int> tris)
    {
        // Left and right quads are borderCellSize wide and the middle fills the rest: width 2 with
        // border 0.1 gives x −1..−0.9, −0.9..0.9 and 0.9..1.
        float halfWidth = width * 0.5f;

        // Left, middle, right collumns. data are local pos in mesh, float[] array is horizontal positions
        // for left, middle and right quads.
        float[] lx = { -halfWidth, -halfWidth + this.borderCellSize, halfWidth - this.borderCellSize };
        float[] mx = { lx[1], lx[2], halfWidth };

        // data for each of the three quads (left, center and right)
        for (int i = 0; i < 3; i++)
        {
            // Vertex order is bottom-left, bottom-right, top-right, top-left.
            Vector3[] quadVerts = new Vector3[4];
            quadVerts[0] = new Vector3(lx[i], minY, 0f);
            quadVerts[1] = new Vector3(mx[i], minY, 0f);
            quadVerts[2] = new Vector3(mx[i], maxY, 0f);
            quadVerts[3] = new Vector3(lx[i], maxY, 0f);

            // Vertex 0 (bottom-left) pairs with the cell's top-left UV and vertex 3 (top-left)
            // with its bottom-left, so the cell maps onto the quad flipped vertically.
            Vector2[] quadUVs = this.GetUVCords(rowType, i);

            int nextVertexBlockOffset = verts.Count;
            int nextTriaglesBlockOffset = tris.Count;

            // Two triangles, 0-1-3 and 1-2-3, with indices offset by the number of vertices
            // already in the list.
            int[] quadTris = new[] {
                nextVertexBlockOffset + 0, nextVertexBlockOffset + 1, nextVertexBlockOffset + 3,
                nextVertexBlockOffset + 1, nextVertexBlockOffset + 2, nextVertexBlockOffset + 3
            };

            verts.AddRange(quadVerts);
            uvs.AddRange(quadUVs);
            tris.AddRange(quadTris);
        }
    }

    private Vector2[] GetUVCords(ToolTipBackgroundRow rowType, int position)
    {
        // Column u is the quad position 0..2 and row v is the row enum value 0..4.
        int u = position;
        int v = (int)rowType;

        return GetUVCords(u, v);
    }

    private Vector2[] GetUVCords(int u, int v)
    {
        // One atlas cell in UV: u 1, v 4 (middle, Bottom) spans u 1/3–2/3 and v 0.8–1.
        float xx = 1f / 3f;
        float yy = 1f / 5f;

        // left-top
        float tmp_u = xx * u;
        float tmp_v = yy * (v + 1);
        Vector2 c1 = new Vector2(tmp_u, tmp_v);

        // right-top
        tmp_u = xx * (u + 1);
        tmp_v = yy * (v + 1);
        Vector2 c2 = new Vector2(tmp_u, tmp_v);

        // right-bottom
        tmp_u = xx * (u + 1);
        tmp_v = yy * (v + 0);
        Vector2 c3 = new Vector2(tmp_u, tmp_v);

        // left-bottom
        tmp_u = xx * (u + 0);
        tmp_v = yy * (v + 0);
        Vector2 c4 = new Vector2(tmp_u, tmp_v);

        Vector2[] result = new[] { c1, c2, c3, c4 };

        return result;
    }

    private string GenerateCaptionText()
    {
        // Only the caption of the tooltip data is shown.
        var result = this.CurrentToolTipData.Caption;
        return result;
    }

    /// <summary>
    /// Meshes created with new Mesh are not freed with their game object, so the background mesh is
    /// destroyed explicitly before the object.
    /// </summary>
    protected override void OnDestroyInDestroyable()
    {
        base.OnDestroyInDestroyable();

        if (this.BackgroundMesh != null)
        {
            UnityEngine.Object.Destroy(this.BackgroundMesh);
        }

        UnityEngine.Object.Destroy(this.gameObject);
    }
}
