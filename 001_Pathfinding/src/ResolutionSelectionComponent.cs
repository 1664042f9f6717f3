/*
 * Selector that shows the previous, current and next screen resolutions, with arrow buttons to
 * move between them. Its value is the selected Resolution. The list comes from Screen.resolutions,
 * read once in Awake. Setting a resolution that is not listed appends it to the list. Every change
 * runs UpdateDisplay. It clamps the index, replaces the three text objects at their anchors, and
 * enables each arrow only when a neighbour exists.
 */
using UnityEngine;
using System;

public class ResolutionSelectionComponent : ISimpleValueComponent
{
    #region Events

    #endregion Events

    #region Internal types

    #endregion Internal types
    #region Inspector variables

    public GameObject singleResolutionPrefabForCurrent;
    public GameObject singleResolutionPrefabForOther;
    public SimpleButtonComponent previousButton;
    public SimpleButtonComponent nextButton;
    public Transform previousItemPosition;
    public Transform currentItemPosition;
    public Transform nextItemPosition;
    /// <summary>
    /// Composite format with {0} for the width and {1} for the height. With the default, 1920 and
    /// 1080 show as "1920 1080".
    /// </summary>
    public string resolutionFormat = "{0} {1}";

    #endregion Inspector variables
    #region Properties

    private int CurrentItemIndex { get; set; }

    /// <summary>
    /// Read once in Awake and grown only by OnSetValue. Later changes to the system's list are not
    /// picked up.
    /// </summary>
    private Resolution[] AvailableResolutions { get; set; }

    /// <summary>
    /// Slot 0 holds the previous item, slot 1 the current one and slot 2 the next one.
    /// </summary>
    private GameObject[] CreatedDisplayObjects { get; set; }

    #endregion Properties
    #region Event handling
    #endregion Event handling
    #region Unity methods

    private void Awake ()
    {
        if (singleResolutionPrefabForCurrent == null)
        {
            throw new System.NullReferenceException("singleResolutionPrefabForCurrent");
        }
        if (singleResolutionPrefabForOther == null)
        {
            throw new System.NullReferenceException("singleResolutionPrefabForOther");
        }
        if (previousButton == null)
        {
            throw new System.NullReferenceException("previousButton");
        }
        if (nextButton == null)
        {
            throw new System.NullReferenceException("nextButton");
        }
        if (previousItemPosition == null)
        {
            throw new System.NullReferenceException("previousItemPosition");
        }
        if (currentItemPosition == null)
        {
            throw new System.NullReferenceException("currentItemPosition");
        }
        if (nextItemPosition == null)
        {
            throw new System.NullReferenceException("nextItemPosition");
        }
        CreatedDisplayObjects = new GameObject[3];
        AvailableResolutions = GetAvailableResoultions();
    }

    private void Start ()
    {
        previousButton.Clicked += this.PreviousButton_Clicked;
        nextButton.Clicked += this.NextButton_Clicked;
        UpdateDisplay();
    }

    /// <summary>
    /// Returns null when no resolutions are known, otherwise the Resolution at the current index.
    /// </summary>
    protected override object OnGetValue ()
    {
        if (AvailableResolutions.Length == 0)
        {
            return null;
        }
        return AvailableResolutions[this.CurrentItemIndex];
    }

    protected override void OnSetValue (object value)
    {
        // A resolution not in the list, such as a free window size, is added to it.
        int index = AvailableResolutions.GetIndex((Resolution)value);
        // Example: with 3 resolutions and an unlisted value, it is appended at index 3 and becomes
        // current.
        if (index < 0)
        {
            AvailableResolutions = ArrayTools.PushLast(AvailableResolutions, (Resolution)value);
            index = AvailableResolutions.Length - 1;
        }
        // The display is rebuilt so the new selection and its neighbours appear at once.
        CurrentItemIndex = index;
        UpdateDisplay();
    }

    /// <summary>
    /// Stepping past either end is corrected by the clamp in UpdateDisplay.
    /// </summary>
    private void PreviousButton_Clicked(object sender, EventArgs args)
    {
        this.CurrentItemIndex--;
        UpdateDisplay();
    }

    private void NextButton_Clicked(object sender, EventArgs args)
    {
        this.CurrentItemIndex++;
        UpdateDisplay();
    }

    #endregion Unity methods
    #region Methods

    /// <summary>
    /// Unity's Screen.resolutions gives the full-screen resolutions the display supports.
    /// </summary>
    private Resolution[] GetAvailableResoultions()
    {
        return Screen.resolutions;
    }

    private void UpdateDisplay()
    {
        // Keeps the index inside the list, for example index 7 in a list of 4 becomes 3.
        CurrentItemIndex = Mathf.Clamp(CurrentItemIndex, 0, AvailableResolutions.Length - 1);
        // Earlier text objects are destroyed first, so each update shows exactly the new three.
        for (int i = 0; i < CreatedDisplayObjects.Length; i++)
        {
            if (CreatedDisplayObjects[i] != null)
            {
                GameObject currentlyCreatedObject = CreatedDisplayObjects[i];
                Destroy(currentlyCreatedObject);
                CreatedDisplayObjects[i] = null;
            }
        }

        // A previous item, and an enabled previous arrow, exist only above index 0.
        if (this.CurrentItemIndex > 0)
        {
            previousButton.IsButtonEnabled.Value = true;
            GameObject previousItemObject = Instantiate(singleResolutionPrefabForOther) as GameObject;
            CreatedDisplayObjects[0] = previousItemObject;
            // Parenting keeps the world position, so the local position and rotation are reset to
            // place the text on its anchor.
            previousItemObject.transform.parent = previousItemPosition;
            previousItemObject.transform.localRotation = Quaternion.identity;
            previousItemObject.transform.localPosition = Vector3.zero;
            SimpleTextComponent previousTextComponent = ObjectUtils.SafeGetComponent<SimpleTextComponent>(previousItemObject);
            previousTextComponent.SetText(string.Format(resolutionFormat, AvailableResolutions[CurrentItemIndex - 1].width, AvailableResolutions[CurrentItemIndex - 1].height));
        }
        else
        {
            previousButton.IsButtonEnabled.Value = false;
        }

        GameObject currentItemObject = Instantiate(singleResolutionPrefabForCurrent) as GameObject;
        CreatedDisplayObjects[1] = currentItemObject;
        currentItemObject.transform.parent = currentItemPosition;
        currentItemObject.transform.localRotation = Quaternion.identity;
        currentItemObject.transform.localPosition = Vector3.zero;
        SimpleTextComponent currentTextComponent = ObjectUtils.SafeGetComponent<SimpleTextComponent>(currentItemObject);
        currentTextComponent.SetText(string.Format(resolutionFormat, AvailableResolutions[CurrentItemIndex].width, AvailableResolutions[CurrentItemIndex].height));

        // A next item, and an enabled next arrow, exist only below the last index.
        if (this.CurrentItemIndex < AvailableResolutions.Length - 1)
        {
            nextButton.IsButtonEnabled.Value = true;
            GameObject nextItemObject = Instantiate(singleResolutionPrefabForOther) as GameObject;
            CreatedDisplayObjects[2] = nextItemObject;
            nextItemObject.transform.parent = nextItemPosition;
            nextItemObject.transform.localRotation = Quaternion.identity;
            nextItemObject.transform.localPosition = Vector3.zero;
            SimpleTextComponent nextTextComponent = ObjectUtils.SafeGetComponent<SimpleTextComponent>(nextItemObject);
            nextTextComponent.SetText(string.Format(resolutionFormat, AvailableResolutions[CurrentItemIndex + 1].width, AvailableResolutions[CurrentItemIndex + 1].height));
        }
        else
        {
            nextButton.IsButtonEnabled.Value = false;
        }
    }

    #endregion Methods
}
