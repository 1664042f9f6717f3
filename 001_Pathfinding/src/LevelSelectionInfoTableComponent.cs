/*
 * Shows one level's text and image, and can resize the text so its width matches scaleToWidth.
 * Start checks the references, records the text's original character size, builds a measuring
 * helper and clears the display. SetLevelInfo relies on that setup, so it is meant to be called
 * after Start has run.
 */
using UnityEngine;
using System;

public class LevelSelectionInfoTableComponent : MonoBehaviour {

    public TextMesh textMesh;
    public Renderer imageRenderer;

    public bool upScale;
    public bool downScale;
    public float scaleToWidth = 1.0f;

    private TextMeshSize TextMeshSize { get; set; }

    public ITextBinding TextBinding { get; set; }

    /// <summary>
    /// Each scaling starts again from this size, so repeated SetText calls don't compound earlier
    /// scales.
    /// </summary>
    private float BaseCharacterSize { get; set; }
    

    private void Start() {

        if(textMesh == null) {
            throw new NullReferenceException("textMesh");
        }

        if(imageRenderer == null) {
            throw new NullReferenceException("imageRenderer");
        }

        BaseCharacterSize = textMesh.characterSize;

        this.TextMeshSize = new TextMeshSize(textMesh);

        SetLevelInfo(string.Empty, null);
    }

    private void SetText(string newtext) {

        if(upScale || downScale) {
            // The size is reset before the new text is measured, so the width reflects the
            // original size.
            textMesh.characterSize = BaseCharacterSize;
        }

        textMesh.text = newtext;

        if(upScale || downScale) {

            float width = TextMeshSize.Width;

            // An empty text measures 0 wide and is left unscaled, which also avoids a division by
            // zero.
            if(width != 0.0f) {
                // With scaleToWidth 1 and a width of 2, the scale is 0.5, which is applied only
                // when downScale is on.
                float scale = scaleToWidth / width;

                if(upScale == false && scale > 1.0f) {
                    scale = 1.0f;
                }

                if(downScale == false && scale < 1.0f) {
                    scale = 1.0f;
                }

                textMesh.characterSize *= scale;
            }
        }
    }

    public void SetLevelInfo(string text, Material image) {

        SetText(text);

        imageRenderer.sharedMaterial = image;

        // A null material hides the image renderer.
        imageRenderer.enabled = image != null;
    }
}
