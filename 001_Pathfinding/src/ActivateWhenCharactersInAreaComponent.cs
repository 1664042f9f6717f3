using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Activate gameobjects when characters are in area of collider component
/// </summary>
public class ActivateWhenCharactersInAreaComponent : MonoBehaviour
{
    public CharacterPredicatesCollection targetCharacters = null;
    public TriggerEventsComponent trigger = null;
    public bool signalOnce = false;
    public GameObject[] objectsToSet = null;
    public int charactersCount = 1;
    public EqualityType charactersCountEquality = EqualityType.GreaterOrEqual;
    public bool setActive = true;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ActivateWhenCharactersInAreaComponent"/> is signaled.
    /// </summary>
    /// <value><c>true</c> if signaled; otherwise, <c>false</c>.</value>
    private bool Signaled
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the characters.
    /// </summary>
    /// <value>The characters.</value>
    private ConsciousDictionary<Collider, ICharacter> Characters
    {
        get;
        set;
    }

    #region MonoBehaviour Members   

    /// <summary>
    /// Called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Subscribing to the dictionary before any trigger events keeps every added character
        // hooked to its Destroyed event.
        this.Characters = new ConsciousDictionary<Collider, ICharacter>();
        this.Characters.DictionaryChanged += Characters_DictionaryChanged;

        if (this.trigger == null)
        {
            // Fails in Awake, before any events can be expected from a missing trigger.
            throw new NullReferenceException("trigger");
        }

        this.trigger.TriggerEnter += Trigger_TriggerEnter;
        this.trigger.TriggerExit += Trigger_TriggerExit;

        // Sets the initial state with an empty dictionary, so objects start in the state for a
        // count of zero.
        this.UpdateState();        
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Characters the dictionary changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DictionaryChangedEventArgs&lt;Collider, ICharacter&gt;"/> instance containing the event data.</param>
    private void Characters_DictionaryChanged(object sender, DictionaryChangedEventArgs<Collider, ICharacter> args)
    {
        if (args.DictionaryChangeType == DictionaryChangeType.Added)
        {
            // Watching Destroyed lets a character killed inside the area leave the count, since it
            // may never raise a trigger exit.
            args.Item.Destroyed += Character_Destroyed;
        }

        if (args.DictionaryChangeType == DictionaryChangeType.Removed)
        {
            // Unhooking on removal keeps a departed character from calling back later.
            args.Item.Destroyed -= Character_Destroyed;
        }

        this.UpdateState();
    }

    /// <summary>
    /// Handles the Destroyed event of the Character control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void Character_Destroyed(object sender, EventArgs args)
    {
        // A reverse lookup is needed because the dictionary is keyed by collider and the event
        // only gives the character.
        Collider collider = null;
        foreach (KeyValuePair<Collider, ICharacter> keyValue in this.Characters)
        {
            if (Equals(sender, keyValue.Value))
            {
                collider = keyValue.Key;
                break;
            }
        }

        // If no entry matches, the key stays null; whether Remove accepts a null key depends on
        // ConsciousDictionary.
        this.Characters.Remove(collider);
    }

    /// <summary>
    /// Trigger enter event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="TriggerEnterEventArgs"/> instance containing the event data.</param>
    private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs args)
    {
        // The collider may sit on a child object, so the character component is looked for up the
        // hierarchy.
        ICharacterComponent characterComponent = args.Other.transform.FindComponentUp<ICharacterComponent>();
        if (characterComponent != null
            && characterComponent.Character != null
            && !characterComponent.Character.IsDestroyed
            && this.targetCharacters.Result(characterComponent.Character))
        {
            // Another collider of the same character is added as its own entry, so one character
            // with two colliders counts twice.
            Characters.Add(args.Other, characterComponent.Character);
        }
    }

    /// <summary>
    /// Trigger exit event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="TriggerExitEventArgs"/> instance containing the event data.</param>
    private void Trigger_TriggerExit(object sender, TriggerExitEventArgs args)
    {
        Characters.Remove(args.Other);
    }

    /// <summary>
    /// Updates the state.
    /// </summary>
    private void UpdateState()
    {
        // With signalOnce, the objects are left in whatever state they had the first time the
        // condition held.
        if (this.signalOnce && this.Signaled)
        {
            return;
        }

        // For example, with GreaterOrEqual and a count of 2, one character inside sets the objects
        // to !setActive and a second sets them to setActive.
        if (EqualityTypeUtils.Compare(this.Characters.Count, this.charactersCount, this.charactersCountEquality))
        {
            foreach (GameObject gameObjectToSet in this.objectsToSet)
            {
                if (gameObjectToSet != null)
                {
                    gameObjectToSet.SetActive(this.setActive);
                }
            }

            this.Signaled = true;
        }
        else
        {
            foreach (GameObject gameObjectToSet in this.objectsToSet)
            {
                if (gameObjectToSet != null)
                {
                    gameObjectToSet.SetActive(!this.setActive);
                }
            }
        }
    }
    #endregion    
}
