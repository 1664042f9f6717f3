/*
 * Turns a grid of cell states into a point-filtered texture and projects it onto the terrain so
 * that each texel covers one cell. Awake gives this object its own copy of the projector material,
 * so mask settings do not leak to other users of the shared material. SetValidityMask rebuilds the
 * texture and computes the offset that places the mask's pivot cell on a target cell. SetPosition
 * then applies that offset, so SetValidityMask must be called first. OnDestroy frees the texture
 * and the material copy.
 */
using UnityEngine;

[RequireComponent(typeof(Projector))]
public class ValidityMaskGridComponent : MonoBehaviour {

    private Texture2D maskTexture;
    private ValidityMask currentMask;
    private Vector3 shiftPivotToCenter;
    private Projector projector;

    private Material ProjectorMaterial { get; set; }

    #region MonoBehaviour implementation
    private void Awake() {
        projector = gameObject.GetComponent<Projector>();
        projector.enabled = true;
        ProjectorMaterial = new Material(projector.material);
        projector.material = ProjectorMaterial;
    }
    #endregion

    public void SetValidityMask(ValidityMask mask) {
        if(mask == null) {
            // A null mask becomes an empty mask, which leaves a texture of border only.
            mask = new ValidityMask(0, 0, CellState.Unused, new Cell(0, 0));
        }
        currentMask = mask;

        if(maskTexture == null) {
            // The texture is created once and later resized. Point filtering with clamping keeps
            // cell edges sharp and stops the border from wrapping.
            maskTexture = new Texture2D(16, 16, TextureFormat.ARGB32, false);
            maskTexture.filterMode = FilterMode.Point;
            maskTexture.wrapMode = TextureWrapMode.Clamp;
            ProjectorMaterial.SetTexture("_MaskTex", maskTexture);
        }

        CellState[,] maskValues = mask.GetMask();

        int maskXRes = maskValues.GetLength(0);
        int maskZRes = maskValues.GetLength(1);

        // Each size is the mask size plus a one-texel border on both sides, rounded up to a power
        // of two. For example, a 3×5 mask needs 5×7 texels and gets an 8×8 texture.
        int textureXRes = Mathf.IsPowerOfTwo(maskXRes + 2) ? maskXRes + 2 : Mathf.NextPowerOfTwo(maskXRes + 2);
        int textureZRes = Mathf.IsPowerOfTwo(maskZRes + 2) ? maskZRes + 2 : Mathf.NextPowerOfTwo(maskZRes + 2);
        maskTexture.Resize(textureXRes, textureZRes, TextureFormat.ARGB32, false);
        for(int z = 0; z < maskZRes; z++) {
            for(int x = 0; x < maskXRes; x++) {
                // Valid cells are blue, Invalid cells are red, and any other state is black.
                Color color = Color.black;
                if(maskValues[x, z] == CellState.Valid) {
                    color.b = 1.0f;
                }
                if(maskValues[x, z] == CellState.Invalid) {
                    color.r = 1.0f;
                }
                maskTexture.SetPixel(x + 1, z + 1, color);
            }
        }
        // Resize leaves the texture contents undefined, so every texel outside the mask, including
        // the leading row and column, is painted black.
        for(int z = maskZRes + 1; z < textureZRes; z++) {
            for(int x = 0; x < textureXRes; x++) {
                maskTexture.SetPixel(x, z, Color.black);
            }
        }
        for(int z = 0; z < textureZRes; z++) {
            for(int x = maskXRes + 1; x < textureXRes; x++) {
                maskTexture.SetPixel(x, z, Color.black);
            }
        }
        for(int z = 0; z < textureZRes; z++) {
            maskTexture.SetPixel(0, z, Color.black);
        }
        for(int x = 0; x < textureXRes; x++) {
            maskTexture.SetPixel(x, 0, Color.black);
        }


        maskTexture.Apply();
        projector.material.SetFloat("_MaskResX", textureXRes);
        projector.material.SetFloat("_MaskResY", textureZRes);

        // The orthographic size is half the height in world units, so the texture spans
        // textureZRes units and one texel equals one unit.
        projector.orthographicSize = textureZRes * 0.5f;
        projector.aspectRatio = textureXRes / (float)textureZRes;
        // This moves the projector centre from the texture middle to the pivot texel's centre; the
        // +1 covers the border and the +0.5 the texel centre. An 8×8 texture with pivot (0,0)
        // gives (2.5, 0, 2.5).
        var shiftAndPivotInLocalCell = new Vector3(textureXRes * 0.5f - (mask.localPivotCell.x + 1.5f), 0.0f, textureZRes * 0.5f - (mask.localPivotCell.z + 1.5f));
        this.shiftPivotToCenter = shiftAndPivotInLocalCell;
    }

    public void SetPosition(Cell cell) {
        GameRoot gameRoot = GameRoot.Instance;
        Vector3 cellPointPosition;
        // Cells without a centre point hide the projector instead of moving it.
        if(gameRoot.TerrainGrid.GetCellCenterPoint(cell, out cellPointPosition)) {

            Vector3[] cellCorners = gameRoot.TerrainGrid.GetCellCorners(cell);

            // The projector is raised 49.9 units above the cell centre so that it projects down
            // onto the terrain there.
            gameObject.transform.position = cellPointPosition + shiftPivotToCenter + Vector3.up * 49.9f;
            Show();
        } else {
            Hide();
        }
    }

    public void Show() {
        projector.enabled = true;
    }

    public void Hide() {
        projector.enabled = false;
    }

    #region MonoBehaviour implementation

    private void OnDestroy() {
        Destroy(maskTexture);
        Destroy(ProjectorMaterial);
    }

    #endregion

}
