/*
 * Creates one hidden cover per supported object during awake, parents it to that object and keys
 * it by the object's name. Afterwards, each SetButtonCoverState message from the Messenger shows
 * or hides the cover matching the message's button name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles covers for buttons set as childs.
/// </summary>
public class ButtonsCoverGUIComponent : BaseButtonsCoversGUIComponent
{
    #region Properties
    Dictionary<string, GameObject> Covers { get; set; }
    #endregion

    #region Methods of Unity
    protected override void OnAwake()
    {
        base.OnAwake();

        this.Covers = new Dictionary<string, GameObject>();

        // Subscribe to notification events and create covers.
        Messenger.AddListener<SetButtonCoverStateMessage>(MessangerMessage.SetButtonCoverState, SetButtonCoverState);
        for (int i = 0; i < supportedObjects.Length; i++)
        {
            Vector3 newCoverPosition = supportedObjects[i].transform.position + coverShift;
            
            // The cover copies the object's rotation and is parented afterwards, so its world pose
            // stays as placed.
            GameObject newCover = Instantiate(coverPrefab, newCoverPosition, supportedObjects[i].transform.rotation) as GameObject;
            newCover.transform.parent = supportedObjects[i].transform;
            newCover.SetActive(false);

            // Dictionary.Add throws on a duplicate key, so two supported objects with the same
            // name stop awake at that point.
            this.Covers.Add(supportedObjects[i].name, newCover);
        }
    }
    #endregion

    #region Delegates of notification events
    void SetButtonCoverState(SetButtonCoverStateMessage message)
    {
        GameObject foundCover;
        // A message naming a button that has no cover is ignored.
        if (Covers.TryGetValue(message.ButtonName, out foundCover))
        {
            foundCover.SetActive(message.CoverState);
        }
    }
    #endregion
}
