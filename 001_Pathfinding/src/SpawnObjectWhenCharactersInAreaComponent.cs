using System;
using UnityEngine;

/// <summary>
/// Spawns desired object when amount of characters <see cref="charactersCount"/> with equality
/// type <see cref="charactersCountEquality"/> has met condition. Trigger component is
/// mandatory because spawner listens to its events.
/// </summary>
/// <remarks>
/// This component depends on <see cref="TriggerEventsComponent"/>, so the "trigger" reference must be set.
/// </remarks>
public class SpawnObjectWhenCharactersInAreaComponent : MonoBehaviour
{
    #region Instance fields

    /// <summary>
    /// Only characters reported by the trigger that match these predicates are counted.
    /// </summary>
    public CharacterPredicatesCollection targetCharacters;

    public TriggerEventsComponent trigger;

    public int charactersCount = 1;

    public EqualityType charactersCountEquality = EqualityType.GreaterOrEqual;

    public Transform spawnPlace;

    public GameObject prefabToSpawn;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the characters.
    /// </summary>
    /// <value>The characters.</value>
    private ConsciousCollection<ICharacter> Characters { get; set; }

    #endregion

    #region Unity callbacks

    private void Awake()
    {
        Characters = new ConsciousCollection<ICharacter>();
        // Subscribed before UpdateState runs, so every add or remove re-checks the spawn
        // condition.
        Characters.CollectionChanged += Characters_CollectionChanged;

        if (trigger == null)
        {
            // Thrown before any trigger subscription, so a missing trigger stops the component
            // from setting itself up.
            throw new NullReferenceException("trigger");
        }

        if (spawnPlace == null)
        {
            spawnPlace = transform;
        }

        trigger.TriggerEnter += Trigger_TriggerEnter;
        trigger.TriggerExit += Trigger_TriggerExit;

        // Checked once at start with an empty set, so a condition that zero satisfies spawns right
        // away.
        UpdateState();
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Handles the CollectionChanged event of the Characters control. Subscribes to "character
    /// destroyed" event if one is added.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">Event arguments object.</param>
    private void Characters_CollectionChanged(object sender, CollectionChangedEventArgs<ICharacter> args)
    {
        if (args.CollectionChangeType == CollectionChangeType.Added)
        {
            // Keeps the set from holding a character after it is destroyed while still inside the
            // area.
            args.Item.Destroyed += Character_Destroyed;
        }

        if (args.CollectionChangeType == CollectionChangeType.Removed)
        {
            args.Item.Destroyed -= Character_Destroyed;
        }

        // A spawn happens on every add or remove that leaves the count satisfying the condition,
        // not only the first time. With GreaterOrEqual and 1, each new arrival spawns again.
        UpdateState();
    }

    /// <summary>
    /// Handles the Destroyed event of the Character. Removes destroyed characters from our list.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">Event args.</param>
    private void Character_Destroyed(object sender, EventArgs args)
    {
        // The sender is cast with "as", so a sender that is not an ICharacter gets a null remove.
        Characters.Remove(sender as ICharacter);
    }

    /// <summary>
    /// Handles the trigger when a character passes the area.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">Event args.</param>
    private void Trigger_TriggerEnter(object sender, TriggerEnterEventArgs args)
    {
        // The collider may sit on a child object, so the search goes up the hierarchy to the
        // character component.
        var triggerComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(args.Other.transform);

        // Destroyed characters are never added, because their Destroyed event would not fire again
        // to take them out.
        if (triggerComponent != null && triggerComponent.Character != null
            && !triggerComponent.Character.IsDestroyed
            && targetCharacters.Result(triggerComponent.Character))
        {
            Characters.Add(triggerComponent.Character);
        }
    }

    /// <summary>
    /// Handles the trigger when a character exists the area.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">Event arguments object.</param>
    private void Trigger_TriggerExit(object sender, TriggerExitEventArgs args)
    {
        var triggerComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(args.Other.transform);

        if (triggerComponent != null)
        {
            // No destroyed check here, so a character that leaves is always taken out of the set.
            Characters.Remove(triggerComponent.Character);
        }
    }

    #endregion

    #region Instance methods

    private void UpdateState()
    {
        if (EqualityTypeUtils.Compare(Characters.Count, charactersCount, charactersCountEquality)
            && prefabToSpawn != null)
        {
            Instantiate(prefabToSpawn, spawnPlace.position, spawnPlace.rotation);
        }
    }

    #endregion
}
