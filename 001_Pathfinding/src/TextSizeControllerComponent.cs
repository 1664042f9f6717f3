/*
 * Scales a TextMesh's character size so its text fits scaleToWidth, re-measuring whenever the
 * mesh's text changes; upScale and downScale control whether growing and shrinking are allowed.
 */
using UnityEngine;
using System;

public class TextSizeControllerComponent : MonoBehaviour
{
	public bool upScale;

	public bool downScale;

	public TextMesh textMesh;

	public float scaleToWidth = 1.0f;

	/// <summary>
	/// The last text applied; Update compares it with the mesh's text to detect changes made
	/// elsewhere.
	/// </summary>
	private string CurrentText = string.Empty;

	private TextMeshSize TextMeshSize { get; set; }
	private float BaseCharacterSize { get; set; }

	private void Awake()
	{
		if (textMesh == null)
		{
			textMesh = gameObject.GetComponent<TextMesh>();
		}

		if (textMesh == null)
		{
			throw new NullReferenceException("textMesh");
		}

		BaseCharacterSize = textMesh.characterSize;

		TextMeshSize = new TextMeshSize(textMesh);
	}
	
	// Use this for initialization
	private void Start ()
	{
		SetText(textMesh.text);
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (textMesh.text == CurrentText)
		{
			return;
		}

		SetText(textMesh.text);
	}

	private void SetText(string newtext)
	{
		CurrentText = newtext;

		if (upScale || downScale)
		{
			// Restored to the base size before measuring, so scaling starts from the original size
			// each time instead of compounding.
			textMesh.characterSize = BaseCharacterSize;
		}

		textMesh.text = newtext;

		if (upScale || downScale)
		{
			float newtext_width = TextMeshSize.Width;
			if (newtext_width != 0.0f)
			{
				// A width of 2 with scaleToWidth 1 gives 0.5, which applies only if downScale is
				// set. A zero width skips scaling.
				float scale = scaleToWidth / newtext_width;

				if (!upScale && scale > 1.0f)
				{
					scale = 1.0f;
				}

				if (!downScale && scale < 1.0f)
				{
					scale = 1.0f;
				}

				textMesh.characterSize *= scale;
			}
		}
	}
}
