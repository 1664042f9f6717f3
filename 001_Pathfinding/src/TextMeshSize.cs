using UnityEngine;
using System;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Calculates TextMesh text size (for multiline text also).
/// </summary>
public class TextMeshSize
{
	/// <summary>
	/// Maps each char to its rendered width, filled in lazily from the renderer bounds.
	/// </summary>
	private Hashtable dict;//store x length dimension for each char.
	private TextMesh textMesh;
	private Renderer renderer;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextMeshSize"/> class.
    /// </summary>
    /// <param name="tm">Tm.</param>
	public TextMeshSize(TextMesh tm)
	{
		textMesh = tm;
		renderer = tm.renderer;
		dict = new Hashtable();
		getSpace();
	}

	private void getSpace()
	{
		string originalText = textMesh.text;
		// The width is measured by setting the real text and reading the bounds, then the text is
		// put back.
		textMesh.text = "a";
		float aSize = renderer.bounds.size.x;

		textMesh.text = "a a";
		// A space's width is what is left after taking away two a widths. For example, "a a" at
		// 2.5 with "a" at 1.0 gives 0.5.
		float spaceSize = renderer.bounds.size.x - 2f * aSize;

		dict.Add(' ', spaceSize);
		dict.Add('a', aSize);

		textMesh.text = originalText;
	}

	/// <summary>
	/// Gets the text width.
	/// </summary>
	/// <returns>The text width.</returns>
	/// <param name="s">Text.</param>
	public float GetTextWidth(string s)
	{
		string toMeasure = s;

		if (textMesh.richText)
		{
			// Rich text tags are stripped so they add no width. Each tag is removed up to the
			// nearest closing ">".
			toMeasure = Regex.Replace(toMeasure, "<.*?>", string.Empty);
		}

		string originalText = textMesh.text;

		float lineWidth, maxWidth = 0f;
		// Empty lines are dropped, so they do not affect the maximum.
		string[] lines = toMeasure.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);

		foreach (string l in lines)
		{
			char[] charArray = l.ToCharArray();

			lineWidth = 0f;

			foreach (Char c in charArray)
			{
				if (dict.ContainsKey(c))
				{
					// The line width is the sum of the widths of single characters. Kerning
					// between pairs is not counted.
					lineWidth += (float)dict[c];
				}
				else
				{
					// A character not yet in the table is measured once by rendering it alone.
					textMesh.text = String.Empty + c;
					float charSize = renderer.bounds.size.x;
					dict.Add(c, charSize);
					lineWidth += charSize;
				}
			}

			if (maxWidth < lineWidth)
			{
				maxWidth = lineWidth;
			}
		}

		// The caller's text is restored after any measuring changed it.
		textMesh.text = originalText;

		return maxWidth;
	}

	/// <summary>
	/// Gets the width.
	/// </summary>
	/// <value>The width.</value>
	public float Width
	{
		get
		{
			return GetTextWidth(textMesh.text);
		}
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <value>The height.</value>
	public float Height
	{
		get
		{
			// Renderer bounds are in world space, so the height reflects the current scale and
			// rotation.
			return renderer.bounds.size.y;
		}
	}
}
