/*
 * Lets other components set the text of a required TextMesh through SetText; Awake throws if none
 * is assigned.
 */
using UnityEngine;
using System;

public class SimpleTextComponent : MonoBehaviour
{
	public TextMesh textMesh;

	private void Awake()
	{
		if (textMesh == null)
		{
			throw new NullReferenceException("textMesh");
		}
	}

	public void SetText(string text)
	{
		textMesh.text = text;
	}
}
