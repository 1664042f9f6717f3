using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set active specified game objects
/// </summary>
public class ActivateWhenCharactersKilledComponent : MonoBehaviour
{
    public Transform[] searchingPositions = null;
    public float searchRange = 0;
    public GameObject[] objectsToSet = null;
    public bool setActive = true;

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Gets or sets the observed characters.
    /// </summary>
    /// <value>The observed characters.</value>
    private List<ICharacter> ObservedCharacters
    {
        get;
        set;
    }

    /// <summary>
    /// Late update.
    /// </summary>
    void LateUpdate()
    {
        // Skips frames with zero delta time, such as a paused game, so the sample is taken while
        // the game runs.
        if (Time.deltaTime == 0)
        {
            return;
        }

        // Distances are compared squared to avoid square roots; a range of 3 gives a limit of 9.
        float sqrSearchRange = this.searchRange * this.searchRange;

        this.ObservedCharacters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(
            delegate(ICharacter obj)
            {
                foreach (Transform searchingTransform in this.searchingPositions)
                {
                    // The comparison is strict, so a character at exactly searchRange is not
                    // included.
                    if ((obj.Position - searchingTransform.position).sqrMagnitude < sqrSearchRange)
                    {
                        return true;
                    }
                }

                return false;
            });

        foreach (ICharacter observedCharacter in this.ObservedCharacters)
        {
            observedCharacter.Destroyed += Character_Destroyed;
        }

        // No more use
        this.enabled = false;
    }
    #endregion
    #endregion

    #region Private Methods

    /// <summary>
    /// Handles the Destroyed event of the Character control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void Character_Destroyed(object sender, EventArgs args)
    {
        this.ObservedCharacters.Remove(sender as ICharacter);

        // If no character was found, this handler is never called and the objects are never set.
        if (this.ObservedCharacters.Count == 0)
        {
            foreach (GameObject gameObjectToSet in this.objectsToSet)
            {
                if (gameObjectToSet != null)
                {
                    gameObjectToSet.SetActive(this.setActive);
                }
            }
        }
    }
    #endregion
}
