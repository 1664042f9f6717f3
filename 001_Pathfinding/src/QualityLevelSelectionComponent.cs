/*
 * Selector that shows the previous, current and next quality level names, with arrow buttons to
 * move between them. Its value is the int index into the list of names. The names start as
 * QualitySettings.names, and configured entries can replace them by position, optionally
 * translated through the TextManager. Every change of index runs UpdateDisplay. It clamps the
 * index, destroys the three text objects, creates new ones at the anchors, and enables each arrow
 * only when there is a neighbour in that direction.
 */
using UnityEngine;
using System;

public class QualityLevelSelectionComponent : ISimpleValueComponent
{
    #region Internal types

    #endregion Internal types
    #region Inspector variables

    public GameObject singleTextPrefabForCurrent;
    public GameObject singleTextPrefabForOther;
    public SimpleButtonComponent previousButton;
    public SimpleButtonComponent nextButton;
    public Transform previousItemPosition;
    public Transform currentItemPosition;
    public Transform nextItemPosition;
    /// <summary>
    /// When true, each entry of qualityLevelsNames is treated as a text key. Keys the TextManager
    /// cannot resolve are shown as written.
    /// </summary>
    public bool qualityLevelsNamesAsKeys = false;
    /// <summary>
    /// Replaces names by position. Entries past the number of quality levels are ignored, and with
    /// fewer entries the remaining levels keep their Unity names.
    /// </summary>
    public string[] qualityLevelsNames;

    #endregion Inspector variables
    #region Properties

    /// <summary>
    /// Also the value returned to callers. UpdateDisplay clamps it, so the arrows can step past
    /// either end without checking.
    /// </summary>
    private int CurrentItemIndex { get; set; }

    private string[] AvailableNames { get; set; }

    /// <summary>
    /// Three slots: 0 holds the previous name, 1 the current name and 2 the next name.
    /// </summary>
    private GameObject[] CreatedDisplayObjects { get; set; }

    #endregion Properties
    #region Event handling

    #endregion Event handling
    #region Unity methods

    private void Awake()
    {
        if (singleTextPrefabForCurrent == null)
        {
            throw new System.NullReferenceException("singleResolutionPrefabForCurrent");
        }
        if (singleTextPrefabForOther == null)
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
        AvailableNames = QualitySettings.names;
    }

    private void Start()
    {
        previousButton.Clicked += this.PreviousButton_Clicked;
        nextButton.Clicked += this.NextButton_Clicked;
        // Resolved keys overwrite the inspector array in place, so after Start it holds the
        // displayed text rather than the keys.
        for (int i = 0; i < qualityLevelsNames.Length; i++)
        {
            string text;
            if (qualityLevelsNamesAsKeys == true)
            {
                if (GameRoot.Instance.TextManager.TryGetText(qualityLevelsNames[i], out text) == true)
                {
                    qualityLevelsNames[i] = text;
                }
            }
            if (AvailableNames.Length > i)
            {
                AvailableNames[i] = qualityLevelsNames[i];
            }
        }
        UpdateDisplay();
    }

    protected override object OnGetValue ()
    {
        return this.CurrentItemIndex;
    }

    /// <summary>
    /// The value must be a boxed int, or the cast throws. An out-of-range index is clamped by
    /// UpdateDisplay.
    /// </summary>
    protected override void OnSetValue (object value)
    {
        this.CurrentItemIndex = (int)value;
        this.UpdateDisplay();
    }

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

    private void UpdateDisplay()
    {
        // Example: with 3 names and index 5, the index becomes 2. With index -1, it becomes 0.
        CurrentItemIndex = Mathf.Clamp(CurrentItemIndex, 0, AvailableNames.Length - 1);
        // Objects from the last update are removed first. Unity's Destroy takes effect at the end
        // of the frame, so old and new objects may exist together for that frame.
        for (int i = 0; i < CreatedDisplayObjects.Length; i++)
        {
            if (CreatedDisplayObjects[i] != null)
            {
                GameObject currentlyCreatedObject = CreatedDisplayObjects[i];
                Destroy(currentlyCreatedObject);
                CreatedDisplayObjects[i] = null;
            }
        }

        // A previous name, and an enabled previous arrow, exist only above index 0.
        if (this.CurrentItemIndex > 0)
        {
            previousButton.IsButtonEnabled.Value = true;
            GameObject previousItemObject = Instantiate(singleTextPrefabForOther) as GameObject;
            CreatedDisplayObjects[0] = previousItemObject;
            // Setting the parent keeps the world position, so the local rotation and position are
            // reset to put the text exactly on the anchor.
            previousItemObject.transform.parent = previousItemPosition;
            previousItemObject.transform.localRotation = Quaternion.identity;
            previousItemObject.transform.localPosition = Vector3.zero;
            SimpleTextComponent previousTextComponent = ObjectUtils.SafeGetComponent<SimpleTextComponent>(previousItemObject);
            previousTextComponent.SetText(AvailableNames[CurrentItemIndex - 1]);
        }
        else
        {
            previousButton.IsButtonEnabled.Value = false;
        }

        GameObject currentItemObject = Instantiate(singleTextPrefabForCurrent) as GameObject;
        CreatedDisplayObjects[1] = currentItemObject;
        currentItemObject.transform.parent = currentItemPosition;
        currentItemObject.transform.localRotation = Quaternion.identity;
        currentItemObject.transform.localPosition = Vector3.zero;
        SimpleTextComponent currentTextComponent = ObjectUtils.SafeGetComponent<SimpleTextComponent>(currentItemObject);
        currentTextComponent.SetText(AvailableNames[CurrentItemIndex]);

        // A next name, and an enabled next arrow, exist only below the last index.
        if (this.CurrentItemIndex < AvailableNames.Length - 1)
        {
            nextButton.IsButtonEnabled.Value = true;
            GameObject nextItemObject = Instantiate(singleTextPrefabForOther) as GameObject;
            CreatedDisplayObjects[2] = nextItemObject;
            nextItemObject.transform.parent = nextItemPosition;
            nextItemObject.transform.localRotation = Quaternion.identity;
            nextItemObject.transform.localPosition = Vector3.zero;
            SimpleTextComponent nextTextComponent = ObjectUtils.SafeGetComponent<SimpleTextComponent>(nextItemObject);
            nextTextComponent.SetText(AvailableNames[CurrentItemIndex + 1]);
        }
        else
        {
            nextButton.IsButtonEnabled.Value = false;
        }
    }

    #endregion Methods
}
