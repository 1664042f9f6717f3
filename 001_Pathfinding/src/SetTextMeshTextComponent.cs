/*
 * Fills a TextMesh once at Start; a non-empty textKey replaces the text field with the looked-up
 * text before it is shown.
 */
using UnityEngine;

public class SetTextMeshTextComponent : MonoBehaviour
{
    public TextMesh textMesh;
    public string text = "text";
    public string textKey = string.Empty;

    void Start()
    {
        if (textMesh == null)
        {
            throw new System.NullReferenceException("textMesh");
        }
        if (!string.IsNullOrEmpty(textKey))
        {
            text = GameRoot.Instance.TextManager.GetText(textKey);
        }
        textMesh.text = text;
    }
}
