/*
 * Attaches a prefab instance to the agent root of each character that matches the predicates when
 * Start runs. Each character gets its own random delay. Characters whose delay is already zero or
 * less are changed in Start; Update counts the rest down and changes them as they expire. The
 * component disables itself once the list is empty. Characters created after Start are not
 * included.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Components for changing models of ICharacters - adds specified game object hierarchy to hiearchy of higher order character root.
/// </summary>
public class AddObjectToCharactersComponent : MonoBehaviour
{

    public CharacterPredicatesCollection targets = null;
    public GameObject prefab = null;
    public bool disablePreviousRenderers = false;
    public float randomTime = 0;
    public float randomTimeDeviation = .1F;

    /// <summary>
    /// Gets the characters to change.
    /// </summary>
    /// <value>
    /// The characters to change.
    /// </value>
    private List<Tuple<ICharacter, float>> CharactersToChange
    {
        get;
        set;
    }

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        List<ICharacter> ch = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => this.targets.Result(x));
        this.CharactersToChange = new List<Tuple<ICharacter, float>>(ch.Count);
        
        foreach (ICharacter character in ch)
        {
            // The delay comes from MathUtils.RandomDeviation, so characters can change at
            // staggered times.
            this.CharactersToChange.Add(new Tuple<ICharacter, float>(character, MathUtils.RandomDeviation(this.randomTime, this.randomTimeDeviation)));
        }

        // The loop runs backwards so that RemoveAt doesn't shift entries that haven't been checked
        // yet.
        for (int index = CharactersToChange.Count - 1; index >= 0; index--)
        {
            if (CharactersToChange[index].Item2 <= 0)
            {
                AddObjectToCharacter(this.CharactersToChange[index].Item1);
                this.CharactersToChange.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        float deltaTime = Time.deltaTime;
        for (int index = CharactersToChange.Count - 1; index >= 0;  index--)
        {
            // Every remaining entry loses the frame time. An entry is handled in the first frame
            // its delay reaches zero or below.
            CharactersToChange[index].Item2 -= deltaTime;

            if (CharactersToChange[index].Item2 <= 0)
            {
                this.AddObjectToCharacter(this.CharactersToChange[index].Item1);
                this.CharactersToChange.RemoveAt(index);
            }
        }

        // Once every character has been changed, disabling the component stops Update.
        if (this.CharactersToChange.Count <= 0)
        {
            this.enabled = false;
        }
    }
    #endregion
    #endregion

    #region Private Methods
    /// <summary>
    /// Adds the object to character.
    /// </summary>
    /// <param name="character">The character.</param>
    private void AddObjectToCharacter(ICharacter character)
    {
        Transform characterRootTransform = character.AgentRoot.transform;

        if (this.disablePreviousRenderers)
        {
            // Renderers are collected before the prefab is instantiated, so the new object's
            // renderers stay enabled.
            List<Renderer> renderers = characterRootTransform.FindComponentsDown<Renderer>();
            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }
        }

        GameObject newObject = Instantiate(this.prefab) as GameObject;
        // The new object is parented under the root and then given a zero local position and
        // identity rotation, so it sits exactly at the root's origin and orientation.
        newObject.transform.parent = characterRootTransform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localRotation = Quaternion.identity;
    }
    #endregion    
}
