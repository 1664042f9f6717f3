/*
 * Stepper selector over a list of strings. The previous and next buttons move an index. Each
 * refresh destroys the old text objects and creates up to three new ones under the previous,
 * current and next anchors, enabling each button only when there is an item in its direction. With
 * itemsAsKeys, Start replaces each entry with its looked-up text before the first display and
 * throws on a missing key. Through ISimpleValueComponent the value is either the index or the item
 * string, depending on returnedValueIsCurrentIndex, and setting it moves the selection.
 */
using UnityEngine;

using System;

public class SimpleSelectionComponent : ISimpleValueComponent
{
	private int CurrentItemIndex { get; set; }

	public GameObject singleTextPrefabForCurrent;

	public GameObject singleTextPrefabForOther;

	public SimpleButtonComponent previousButton;

	public SimpleButtonComponent nextButton;

	public Transform previousItemPosition;

	public Transform currentItemPosition;

	public Transform nextItemPosition;

	/// <summary>
	/// Slot 0 holds the previous item, slot 1 the current item and slot 2 the next item; empty
	/// slots are null.
	/// </summary>
	private GameObject[] CreatedDisplayObjects { get; set; }

	public bool itemsAsKeys;

	public string[] items;

	public bool returnedValueIsCurrentIndex;

	private void Awake()
	{
		if (singleTextPrefabForCurrent == null)
		{
			throw new NullReferenceException("singleResolutionPrefabForCurrent");
		}

		if (singleTextPrefabForOther == null)
		{
			throw new NullReferenceException("singleResolutionPrefabForOther");
		}

		if (previousButton == null)
		{
			throw new NullReferenceException("previousButton");
		}

		if (nextButton == null)
		{
			throw new NullReferenceException("nextButton");
		}

		if (previousItemPosition == null)
		{
			throw new NullReferenceException("previousItemPosition");
		}

		if (currentItemPosition == null)
		{
			throw new NullReferenceException("currentItemPosition");
		}

		if (nextItemPosition == null)
		{
			throw new NullReferenceException("nextItemPosition");
		}

		CreatedDisplayObjects = new GameObject[3];
	}

	private void Start()
	{
		previousButton.Clicked += PreviousButton_Clicked;
		nextButton.Clicked += NextButton_Clicked;

		// Entries are overwritten in place, so after Start both OnGetValue and string lookups in
		// OnSetValue use the translated text, not the keys.
		if (itemsAsKeys)
		{
			for (int item_index = 0; item_index < items.Length; item_index++)
			{
				string text;
				if (GameRoot.Instance.TextManager.TryGetText(items[item_index], out text))
				{
					items[item_index] = text;
				}
				else
				{
					throw new GameException(string.Format("Could not find text for key: {0}", items[item_index]));
				}
			}
		}

		UpdateDisplay();
	}

	protected override object OnGetValue()
	{
		return returnedValueIsCurrentIndex ? CurrentItemIndex : items[CurrentItemIndex];
	}

	protected override void OnSetValue(object value)
	{
		// In index mode the value must be a boxed int; otherwise it must be a string. Any negative
		// index leaves the selection unchanged, and an index past the end is clamped by
		// UpdateDisplay.
		int set_index = returnedValueIsCurrentIndex ? (int)value : items.GetIndex((string)value);
		if( set_index < 0 )
		{
			return;
		}

		CurrentItemIndex = set_index;

		UpdateDisplay();
	}

	/// <summary>
	/// The index may briefly go out of range; UpdateDisplay clamps it, so pressing previous at
	/// index 0 stays at 0.
	/// </summary>
	private void PreviousButton_Clicked(object sender, EventArgs args)
	{
		CurrentItemIndex--;

		UpdateDisplay();
	}

	private void NextButton_Clicked(object sender, EventArgs args)
	{
		CurrentItemIndex++;

		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		// Every index change passes through this clamp before any item is read.
		CurrentItemIndex = Mathf.Clamp(CurrentItemIndex, 0, items.Length - 1);

		// All previously created text objects are destroyed on every refresh and then rebuilt.
		for (int display_index = 0; display_index < CreatedDisplayObjects.Length; display_index++)
		{
			if (CreatedDisplayObjects[display_index] != null)
			{
				GameObject display_object = CreatedDisplayObjects[display_index];

				Destroy(display_object);

				CreatedDisplayObjects[display_index] = null;
			}
		}

		// With no items, nothing is shown and the button states are left as they were.
		if (items.Length == 0)
		{
			return;
		}

		// The previous slot and button are active only when an item exists before the current one.
		if (CurrentItemIndex > 0)
		{
			previousButton.IsButtonEnabled.Value = true;

			GameObject createdPreviousResolutionObject = Instantiate(singleTextPrefabForOther) as GameObject;
			CreatedDisplayObjects[0] = createdPreviousResolutionObject;
			// Parenting with zero local position and rotation places the text exactly on its
			// anchor.
			createdPreviousResolutionObject.transform.parent = previousItemPosition;
			createdPreviousResolutionObject.transform.localRotation = Quaternion.identity;
			createdPreviousResolutionObject.transform.localPosition = Vector3.zero;

			SimpleTextComponent previousResolutionText = ObjectUtils.SafeGetComponent<SimpleTextComponent>(createdPreviousResolutionObject);
			previousResolutionText.SetText(items[CurrentItemIndex - 1]);
		}
		else
		{
			previousButton.IsButtonEnabled.Value = false;
		}

		GameObject createdCurrentResolutionObject = Instantiate(singleTextPrefabForCurrent) as GameObject;
		CreatedDisplayObjects[1] = createdCurrentResolutionObject;
		createdCurrentResolutionObject.transform.parent = currentItemPosition;
		createdCurrentResolutionObject.transform.localRotation = Quaternion.identity;
		createdCurrentResolutionObject.transform.localPosition = Vector3.zero;

		SimpleTextComponent currentResolutionText = ObjectUtils.SafeGetComponent<SimpleTextComponent>(createdCurrentResolutionObject);
		currentResolutionText.SetText(items[CurrentItemIndex]);

		// The next slot and button are active only when an item exists after the current one.
		if (CurrentItemIndex < items.Length - 1)
		{
			nextButton.IsButtonEnabled.Value = true;

			GameObject createdNextResolutionObject = Instantiate(singleTextPrefabForOther) as GameObject;
			CreatedDisplayObjects[2] = createdNextResolutionObject;
			createdNextResolutionObject.transform.parent = nextItemPosition;
			createdNextResolutionObject.transform.localRotation = Quaternion.identity;
			createdNextResolutionObject.transform.localPosition = Vector3.zero;

			SimpleTextComponent nextResolutionText = ObjectUtils.SafeGetComponent<SimpleTextComponent>(createdNextResolutionObject);
			nextResolutionText.SetText(items[CurrentItemIndex + 1]);
		}
		else
		{
			nextButton.IsButtonEnabled.Value = false;
		}
	}
}
