/*
 * Keeps an agent's short-term memory of characters, collectibles and sensed positions as lists of
 * memory units ordered by squared distance from a reference point. Each store ages its units by
 * the frame time in Update and drops a unit once its lifetime has run out or its object can no
 * longer be sensed. It then recomputes the vector from the reference point to each remaining unit
 * and re-sorts. Adding an object that is already stored returns the existing unit unchanged, so
 * reference lookups prevent duplicates. The GetClosest queries return the first unit in list order
 * that passes their filters, which is the nearest one only while the list is sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MemoryAboutCharacters
{
    public MemoryAboutCharacters(IVector3 sortingPosition, float memoryUnitLifetime)
    {
        if (sortingPosition == null)
        {
            throw new ArgumentNullException("sortingPosition");
        }
        this.SortingPosition = sortingPosition;
        this.MemoryUnityLifetime = memoryUnitLifetime;
    }

    /// <summary>
    /// Position by which memorized characters are sorted
    /// </summary>
    public IVector3 SortingPosition { get; protected set; }

    public float MemoryUnityLifetime { get; set; }

    /// <summary>
    /// The list is ordered by SqrDistance whenever Sort runs, and index 0 is then the nearest unit.
    /// </summary>
    private List<MemoryUnitAboutCharacter> memorizedCharacters = new List<MemoryUnitAboutCharacter>();

    public void Update(float dTime, bool sortByDistance)
    {
        // While the reference position is unavailable nothing ages, expires or gets re-measured,
        // because the whole update is skipped.
        if (!this.SortingPosition.IsAvailable)
        {
            return;
        }

        var sortingPos = SortingPosition.Vector3;

        // Walks backwards so that RemoveAt does not shift the units still to be visited.
        for (int i = memorizedCharacters.Count - 1; i >= 0; --i)
        {
            var memoryAboutCharacter = memorizedCharacters[i];

            memoryAboutCharacter.Lifetime -= dTime;

            // A unit leaves memory once its lifetime drops to zero or below, or once its character
            // can't be sensed. Example: lifetime 0.05 with dTime 0.1 gives -0.05, so the unit is
            // removed in this call.
            if (!memoryAboutCharacter.CanObjectBeSensed || memoryAboutCharacter.Lifetime <= 0)
            {
                memorizedCharacters.RemoveAt(i);
            }
            else
            {
                memoryAboutCharacter.CalculateVectorToAgent(sortingPos);
            }
        }

        // Distances are refreshed on every call, but the order only when sortByDistance is true;
        // otherwise the GetClosest queries follow the previous order.
        if (sortByDistance)
        {
            Sort();
        }
    }

    /// <summary>
    /// Adds each character without sorting, then sorts once at the end.
    /// </summary>
    public void AddRange(IEnumerable<ICharacter> charactersToAdd)
    {
        foreach (var character in charactersToAdd)
        {
            this.AddCharacter(character, false);
        }
        Sort();
    }

    public MemoryUnitAboutCharacter AddCharacter(ICharacter character)
    {
        return AddCharacter(character, true);
    }

    /// <summary>
    /// Duplicates are found by reference, comparing the interface-typed values. A match is returned
    /// as it is, without resetting its lifetime or distance.
    /// </summary>
    public MemoryUnitAboutCharacter AddCharacter(ICharacter character, bool sortAfterAdding)
    {
        //memcheck
        for (int i = 0; i < memorizedCharacters.Count; i++)
        {
            var memoryUnitAboutCharacter = memorizedCharacters[i];
            if (character == memoryUnitAboutCharacter.Character)
            {
                return memoryUnitAboutCharacter;
            }
        }

        //add
        var newMemoryunit = new MemoryUnitAboutCharacter(character, MemoryUnityLifetime);

        // If the reference position is unavailable, the new unit gets no vector yet; the next
        // Update that runs while it is available fills it in.
        if (SortingPosition.IsAvailable)
        {
            newMemoryunit.CalculateVectorToAgent(SortingPosition.Vector3);
        }

        memorizedCharacters.Add(newMemoryunit);

        if (sortAfterAdding)
        {
            Sort();
        }

        return newMemoryunit;
    }

    public void Sort()
    {
        // List.Sort is not stable, so units with equal squared distance may swap places between
        // sorts.
        memorizedCharacters.Sort((a, b) =>
        {
            return Comparer<float>.Default.Compare(a.SqrDistance, b.SqrDistance);
        });
    }

    /// <summary>
    /// Index 0 is the nearest unit only after a sort, and indices shift whenever Update removes
    /// units.
    /// </summary>
    public MemoryUnitAboutCharacter this[int index]
    {
        get { return this.memorizedCharacters[index]; }
    }

    public int Count
    {
        get { return this.memorizedCharacters.Count; }
    }

    public void RemoveAll(Predicate<ICharacter> predicate)
    {
        // Walks backwards for the same reason as Update; matching units are removed without any
        // notification.
        for (int i = this.memorizedCharacters.Count - 1; i >= 0; --i)
        {
            var memAbChar = memorizedCharacters[i];
            if (predicate(memAbChar.Character))
            {
                this.memorizedCharacters.RemoveAt(i);
            }
        }
    }

    public void SetIsInSensoriumForAll(bool isInSensorium)
    {
        memorizedCharacters.ForEach(x => x.IsInSensorium = isInSensorium);
    }

    /// <summary>
    /// Returns first character which is in sensorium and can be senesed
    /// </summary>
    public MemoryUnitAboutCharacter GetClosestInSensorium()
    {
        // Scans in list order, so the result is the nearest qualifying unit only if the list was
        // sorted after distances last changed; returns null when none qualifies.
        for (int i = 0; i < memorizedCharacters.Count; ++i)
        {
            var memoryAboutCharachter = memorizedCharacters[i];
            if (!memoryAboutCharachter.CanObjectBeSensed || !memoryAboutCharachter.IsInSensorium)
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }

    /// <summary>
    /// Returns first character which can be sensed
    /// </summary>
    public MemoryUnitAboutCharacter GetClosest()
    {
        for (int i = 0; i < memorizedCharacters.Count; ++i)
        {
            var memoryAboutCharachter = memorizedCharacters[i];
            if (!memoryAboutCharachter.CanObjectBeSensed)
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }
}

/// <summary>
/// Stores collectibles relative to its owner's current position. Unlike the sensed-object stores,
/// it has no availability check and always sorts in Update.
/// </summary>
public class MemoryAboutCollectibles
{
    public MemoryAboutCollectibles(ICharacter memoryOwner, float memoryUnitLifetime)
    {
        if (memoryOwner == null)
        {
            throw new ArgumentNullException("memoryOwner");
        }
        this.MemoryOwner = memoryOwner;
        this.MemoryUnitLifetime = memoryUnitLifetime;
    }

    public ICharacter MemoryOwner { get; protected set; }

    public float MemoryUnitLifetime { get; set; }

    private List<MemoryUnitAboutCollectible> memorizedCollectibles = new List<MemoryUnitAboutCollectible>();

    /// <summary>
    /// Has to be executed to keep memory up-to-date!
    /// </summary>
    public void Update(float dTime)
    {
        // The position is read once before the loop, so every unit in this call is measured from
        // the same point.
        var memOwnerPos = MemoryOwner.Position;

        for (int i = memorizedCollectibles.Count - 1; i >= 0; --i)
        {
            var memoryAboutAgent = memorizedCollectibles[i];

            memoryAboutAgent.Lifetime -= dTime;

            // A unit goes when its collectible is destroyed or its lifetime has run out; the
            // remaining units are re-measured from the owner's position.
            if (memoryAboutAgent.IsDestroyed || memoryAboutAgent.Lifetime <= 0)
            {
                memorizedCollectibles.RemoveAt(i);
            }
            else
            {
                memoryAboutAgent.CalculateVectorToAgent(memOwnerPos);
            }
        }

        // Sorting is unconditional here, so GetClosest can rely on list order after each Update.
        Sort();
    }

    /// <summary>
    /// Adds multiple agent to the memory. Use to increase the performance,
    /// of adding manny objects to the memory at once
    /// </summary>
    /// <param name="collectiblesToAdd"></param>
    /// <param name="resetLifetime"></param>
    /// <param name="sortAllAfterAdding"></param>
    public void AddRange(IEnumerable<ICollectibleObject> collectiblesToAdd, bool resetLifetime, bool sortAllAfterAdding)
    {
        // With resetLifetime set, every listed collectible gets its lifetime put back to the base
        // value, whether it is newly added or already stored. Within this class, that is the only
        // way an existing unit is refreshed.
        foreach (var collectibleObject in collectiblesToAdd)
        {
            var memoryUnitAboutAgent = AddAgent(collectibleObject, false);
            if (resetLifetime)
            {
                memoryUnitAboutAgent.ResetLiftime();
            }
        }

        if (sortAllAfterAdding)
        {
            Sort();
        }
    }

    /// <summary>
    /// Adds the agent to the memory of the owner of this memory object
    /// </summary>
    /// <param name="collectible"></param>
    public MemoryUnitAboutCollectible AddAgent(ICollectibleObject collectible)
    {
        return AddAgent(collectible, true);
    }

    /// <summary>
    /// Last parameter is used to add multiple objects at once
    /// </summary>
    /// <param name="collectible"></param>
    /// <param name="sortAfterAdding"></param>
    public MemoryUnitAboutCollectible AddAgent(ICollectibleObject collectible, bool sortAfterAdding)
    {
        // Uses the same reference-based reuse as the character store, so an existing unit keeps
        // its lifetime and distance.
        for (int j = 0; j < memorizedCollectibles.Count; j++)
        {
            var memoryUnitAboutAgent = memorizedCollectibles[j];
            if (collectible == memoryUnitAboutAgent.CollectibleObject)
            {
                return memoryUnitAboutAgent;
            }
        }

        //no unit in memory yet, AddItem new one
        var newMemoryunit = new MemoryUnitAboutCollectible(collectible, MemoryUnitLifetime);
        // Unlike the character stores, the distance is always computed at once, from the owner's
        // position.
        newMemoryunit.CalculateVectorToAgent(MemoryOwner.Position);
        memorizedCollectibles.Add(newMemoryunit);
        if (sortAfterAdding)
        {
            Sort();
        }
        return newMemoryunit;
    }

    public void Sort()
    {
        memorizedCollectibles.Sort((a, b) =>
        {
            return Comparer<float>.Default.Compare(a.SqrDistance, b.SqrDistance);
        });
    }

    /// <summary>
    /// Indexed getter for easier accessing memorized units.
    /// </summary>
    /// <param name="index"></param>
    public MemoryUnitAboutCollectible this[int index]
    {
        get { return this.memorizedCollectibles[index]; }
    }

    /// <summary>
    /// How meany objects are in memory?
    /// </summary>
    public int Count
    {
        get { return this.memorizedCollectibles.Count; }
    }

    public void RemoveAll(Predicate<ICollectibleObject> predicate)
    {
        for (int i = this.memorizedCollectibles.Count - 1; i >= 0; --i)
        {
            var memAbColl = memorizedCollectibles[i];
            if (predicate(memAbColl.CollectibleObject))
            {
                this.memorizedCollectibles.RemoveAt(i);
            }
        }
    }

    public void Clear()
    {
        memorizedCollectibles.Clear();
    }

    /// <summary>
    /// Returns closest agent
    /// </summary>
    public ICollectibleObject GetClosest(bool skipNoCollectible, bool skipAlreadyCarried, Predicate<ICollectibleObject> isValid)
    {
        // Filters in this order: destroyed, then not collectible (when skipNoCollectible is set),
        // then carried (when skipAlreadyCarried is set), then the optional isValid predicate,
        // which may be null. Returns the object itself rather than its memory unit, or null when
        // nothing passes.
        for (int i = 0; i < memorizedCollectibles.Count; ++i)
        {
            var item = memorizedCollectibles[i].CollectibleObject;
            if(item.IsDestroyed)
            {
                continue;
            }
            if(skipNoCollectible && !item.IsCollectible)
            {
                continue;
            }
            if(skipAlreadyCarried && item.IsCarried)
            {
                continue;
            }
            if (isValid != null && !isValid(item))
            {
                continue;
            }
            return item;
        }
        return null;
    }
}

/// <summary>
/// Stores which sensed objects are in memory, and when memory about that objects was updated for the last time
/// </summary>
public class MemoryAboutSensedObjects
{
    public MemoryAboutSensedObjects(IVector3 sortingPosition, float memoryUnitLifetime)
    {
        if (sortingPosition == null)
        {
            throw new System.ArgumentNullException("sortingPosition");
        }
        SortingPosition = sortingPosition;
        MemoryUnityLifetime = memoryUnitLifetime;
    }

    /// <summary>
    /// Raised with Removed for each unit dropped in Update and with Added for each new character
    /// unit. AddPosition, RemoveAll and Clear raise nothing.
    /// </summary>
    public event EventHandler<CollectionChangedEventArgs<IMemoryUnitAboutSensedObject>> Collection_Changed;

    /// <summary>
    /// Position by which memorized objects are sorted
    /// </summary>
    public IVector3 SortingPosition { get; protected set; }

    public float MemoryUnityLifetime { get; set; }

    /// <summary>
    /// Holds character units and position units together, and a unit's type decides which queries
    /// can return it.
    /// </summary>
    private List<IMemoryUnitAboutSensedObject> memorizedObjects = new List<IMemoryUnitAboutSensedObject>();

    public void Update(float dTime, bool sortByDistance)
    {
        if (!SortingPosition.IsAvailable)
        {
            return;
        }

        // Created only when a removal happens while the event has subscribers, so frames without
        // removals or listeners allocate nothing.
        List<IMemoryUnitAboutSensedObject> removedObjects = null;

        var sortingPos = SortingPosition.Vector3;

        for (int i = memorizedObjects.Count - 1; i >= 0; --i)
        {
            var memoryUnit = memorizedObjects[i];

            memoryUnit.Lifetime -= dTime;

            // Uses the same expiry rule as MemoryAboutCharacters.Update: a lifetime at or below
            // zero, or an object that can no longer be sensed.
            if (!memoryUnit.CanObjectBeSensed || memoryUnit.Lifetime <= 0)
            {
                memorizedObjects.RemoveAt(i);
                if (Collection_Changed != null)
                {
                    if (removedObjects == null)
                    {
                        removedObjects = new List<IMemoryUnitAboutSensedObject>();
                    }
                    removedObjects.Add(memoryUnit);
                }
            }
            else
            {
                memoryUnit.CalculateVectorToAgent(sortingPos);
            }
        }

        if (sortByDistance)
        {
            Sort();
        }

        // Events are raised after all removals and the optional sort, so handlers see the
        // collection in its final state for this frame.
        if (Collection_Changed != null)
        {
            if (removedObjects != null)
            {
                foreach (var removed in removedObjects)
                {
                    Collection_Changed(this, new CollectionChangedEventArgs<IMemoryUnitAboutSensedObject>(CollectionChangeType.Removed, removed));
                }
            }
        }
    }

    public void AddRange(IEnumerable<ICharacter> charactersToAdd)
    {
        foreach (var character in charactersToAdd)
        {
            this.AddCharacter(character, false);
        }
        Sort();
    }

    public MemoryUnitAboutCharacter AddCharacter(ICharacter character)
    {
        return AddCharacter(character, true);
    }

    public MemoryUnitAboutCharacter AddCharacter(ICharacter character, bool sortAfterAdding)
    {
        //memcheck
        for (int i = 0; i < memorizedObjects.Count; i++)
        {
            var memoryUnitAboutSensedObject = memorizedObjects[i];
            // A match needs both the same reference and a character unit, so a position unit
            // holding the same object does not count.
            if (character == memoryUnitAboutSensedObject.Object && memoryUnitAboutSensedObject is MemoryUnitAboutCharacter)
            {
                return (MemoryUnitAboutCharacter)memoryUnitAboutSensedObject;
            }
        }

        //add
        var newMemoryunit = new MemoryUnitAboutCharacter(character, MemoryUnityLifetime);

        if (SortingPosition.IsAvailable)
        {
            newMemoryunit.CalculateVectorToAgent(SortingPosition.Vector3);
        }

        memorizedObjects.Add(newMemoryunit);

        if (sortAfterAdding)
        {
            Sort();
        }

        // Added is raised only for a new unit, because the early return for a known character
        // skips it.
        if (this.Collection_Changed != null)
        {
            this.Collection_Changed(this, new CollectionChangedEventArgs<IMemoryUnitAboutSensedObject>(CollectionChangeType.Added, newMemoryunit));
        }

        return newMemoryunit;
    }

    /// <summary>
    /// Lookup only: returns null instead of adding when the character is not stored.
    /// </summary>
    public MemoryUnitAboutCharacter GetMemoryAboutCharacter(ICharacter character)
    {
        for (int i = 0; i < this.memorizedObjects.Count; i++)
        {
            var memoryUnitAboutSensedObject = this.memorizedObjects[i] as MemoryUnitAboutCharacter;
            if (memoryUnitAboutSensedObject != null && memoryUnitAboutSensedObject.Character == character)
            {
                return memoryUnitAboutSensedObject;
            }
        }
        return null;
    }

    public MemoryUnitAboutPosition AddPosition(IVector3 position)
    {
        return AddPosition(position, true);
    }

    /// <summary>
    /// Follows the same reuse rules as AddCharacter, keyed on the IVector3 reference, but raises no
    /// Added event.
    /// </summary>
    public MemoryUnitAboutPosition AddPosition(IVector3 position, bool sortAfterAdding)
    {
        for (int i = 0; i < memorizedObjects.Count; i++)
        {
            var memoryUnitAboutSensedObject = memorizedObjects[i];
            //memcheck
            if (position == memoryUnitAboutSensedObject.Object && memoryUnitAboutSensedObject is MemoryUnitAboutPosition)
            {
                return (MemoryUnitAboutPosition)memoryUnitAboutSensedObject;
            }
        }

        var newMemoryunit = new MemoryUnitAboutPosition(position, MemoryUnityLifetime);

        if (SortingPosition.IsAvailable)
        {
            newMemoryunit.CalculateVectorToAgent(SortingPosition.Vector3);
        }

        memorizedObjects.Add(newMemoryunit);

        if (sortAfterAdding)
        {
            Sort();
        }

        return newMemoryunit;
    }

    public void Sort()
    {
        memorizedObjects.Sort((a, b) =>
        {
            return Comparer<float>.Default.Compare(a.SqrDistance, b.SqrDistance);
        });
    }

    public IMemoryUnitAboutSensedObject this[int index]
    {
        get { return this.memorizedObjects[index]; }
    }

    public int Count
    {
        get { return this.memorizedObjects.Count; }
    }

    /// <summary>
    /// The predicate receives each unit's Object rather than the unit itself, and no Removed events
    /// are raised.
    /// </summary>
    public void RemoveAll(Predicate<object> predicate)
    {
        for (int i = this.memorizedObjects.Count - 1; i >= 0; --i)
        {
            var senObj = memorizedObjects[i];
            if (predicate(senObj.Object))
            {
                this.memorizedObjects.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Clears all the memory
    /// </summary>
    public void Clear()
    {
        memorizedObjects.Clear();
    }

    /// <summary>
    /// Sets the flag on every unit, characters and positions alike. The in-sensorium queries read
    /// it, but nothing in this class resets it by itself.
    /// </summary>
    public void SetIsInSensoriumForAll(bool isInSensorium)
    {
        this.memorizedObjects.ForEach(x => x.IsInSensorium = isInSensorium);
    }

    /// <summary>
    /// Returns first character which is in sensorium and can be senesed
    /// </summary>
    public IMemoryUnitAboutSensedObject GetClosestInSensorium()
    {
        for (int i = 0; i < memorizedObjects.Count; ++i)
        {
            var memoryAboutCharachter = memorizedObjects[i];
            if (!memoryAboutCharachter.CanObjectBeSensed || !memoryAboutCharachter.IsInSensorium)
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }

    /// <summary>
    /// Returns first character which can be sensed
    /// </summary>
    public IMemoryUnitAboutSensedObject GetClosest()
    {
        for (int i = 0; i < memorizedObjects.Count; ++i)
        {
            var memoryAboutCharachter = memorizedObjects[i];
            if (!memoryAboutCharachter.CanObjectBeSensed)
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }

    /// <summary>
    /// Position units are skipped by the type test, so this returns the first sensed character unit
    /// even when position units lie nearer.
    /// </summary>
    public MemoryUnitAboutCharacter GetClosestCharacter()
    {
        for (int i = 0; i < memorizedObjects.Count; ++i)
        {
            var memoryAboutCharachter = memorizedObjects[i] as MemoryUnitAboutCharacter;
            if (memoryAboutCharachter == null || !memoryAboutCharachter.CanObjectBeSensed)
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }

    /// <summary>
    /// valid is called without a null check, so a predicate must be supplied; it runs only on
    /// sensed character units.
    /// </summary>
    public MemoryUnitAboutCharacter GetClosestCharacter(Predicate<MemoryUnitAboutCharacter> valid)
    {
        for (int i = 0; i < memorizedObjects.Count; ++i)
        {
            var memoryAboutCharachter = memorizedObjects[i] as MemoryUnitAboutCharacter;
            if (memoryAboutCharachter == null || !memoryAboutCharachter.CanObjectBeSensed || !valid(memoryAboutCharachter))
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }

    public MemoryUnitAboutCharacter GetClosestCharacterInSensorium()
    {
        for (int i = 0; i < memorizedObjects.Count; ++i)
        {
            var memoryAboutCharachter = memorizedObjects[i] as MemoryUnitAboutCharacter;
            if (memoryAboutCharachter == null || !memoryAboutCharachter.CanObjectBeSensed || !memoryAboutCharachter.IsInSensorium)
            {
                continue;
            }
            return memoryAboutCharachter;
        }
        return null;
    }
}

/// <summary>
/// Stores informations about character position, when it was last known position and probability (how many time it was seen)
/// </summary>
public class MemoryUnitAboutCharacter : BaseMemoryUnitAboutSensedObject
{
    /// <summary>
    /// The character is passed to the base as the remembered object, and is also kept typed here
    /// for CanObjectBeSensed and the vector calculation.
    /// </summary>
    public MemoryUnitAboutCharacter(ICharacter character, float lifetime)
        : base(character, lifetime)
    {
        Character = character;
    }

    public override bool CanObjectBeSensed
    {
        get
        {
            // A character counts as sensed only while it is not destroyed and is enabled. If
            // either fails, the owning store drops the unit on its next Update.
            return !Character.IsDestroyed && Character.Enabled;
        }
    }

    public ICharacter Character { get; protected set; }

    public override void CalculateVectorToAgent(Vector3 fromPos)
    {
        var vect = Character.Position - fromPos;
        // Keeps the direction but lengthens the vector by half the character's size. Example: a
        // character at (3,0,4) seen from the origin with Size 2 gives magnitude 5 + 1 = 6, so the
        // stored vector is (3.6,0,4.8). When the positions coincide, normalized is zero and so is
        // the result.
        VectorToAgentInMemory = vect.normalized * (vect.magnitude + Character.Size / 2.0f);
    }
}

/// <summary>
/// Stores informations about collectable, when it was last known position and probability (how many time it was seen)
/// </summary>
public class MemoryUnitAboutCollectible
{
    public MemoryUnitAboutCollectible(ICollectibleObject collectible, float lifetime)
    {
        if (collectible == null)
        {
            throw new System.ArgumentNullException("collectible");
        }
        this.CollectibleObject = collectible;
        // Both start at the given lifetime. Lifetime counts down in the owning store's Update,
        // while BaseLifetime keeps the value that ResetLiftime restores.
        this.Lifetime = this.BaseLifetime = lifetime;
    }

    public bool IsDestroyed
    {
        get { return this.CollectibleObject.IsDestroyed; }
    }

    public ICollectibleObject CollectibleObject { get; protected set; }

    /// <summary>
    /// Base lifetime, after this time object should be removed from memory
    /// </summary>
    public float BaseLifetime { get; set; }

    /// <summary>
    /// Currently lifetime, after this time object should be removed from memory
    /// </summary>
    public float Lifetime { get; set; }

    /// <summary>
    /// Square distance from last known position to memory owner
    /// </summary>
    public float SqrDistance { get; protected set; }

    private Vector3 vectorToAgentInMemory;

    /// <summary>
    /// Vector from the owner's position to the collectible as measured at the last
    /// CalculateVectorToAgent call, not a live value.
    /// </summary>
    public Vector3 VectorToAgentInMemory
    {
        get
        {
            return vectorToAgentInMemory;
        }
        protected set
        {
            // SqrDistance is derived in the setter, so it always matches the stored vector and the
            // sort key needs no separate update.
            SqrDistance = value.sqrMagnitude;
            vectorToAgentInMemory = value;
        }
    }

    public void CalculateVectorToAgent(Vector3 fromPos)
    {
        // Measures to the rigidbody's position, so the collectible must have its Rigidbody set.
        VectorToAgentInMemory = this.CollectibleObject.Rigidbody.position - fromPos;
    }

    /// <summary>
    /// Refreshes the countdown to BaseLifetime; MemoryAboutCollectibles.AddRange calls it when
    /// resetLifetime is set.
    /// </summary>
    public void ResetLiftime()
    {
        Lifetime = BaseLifetime;
    }
}

/// <summary>
/// Stores information about position, usually only about position...
/// </summary>
public class MemoryUnitAboutPosition : BaseMemoryUnitAboutSensedObject
{
    public MemoryUnitAboutPosition(IVector3 position, float lifetime)
        : base(position, lifetime)
    {
        Position = position;
    }

    public override bool CanObjectBeSensed
    {
        // A position counts as sensed only while it reports itself available.
        get { return Position.IsAvailable; }
    }

    public IVector3 Position { get; protected set; }

    public override void CalculateVectorToAgent(Vector3 fromPos)
    {
        if (!Position.IsAvailable)
        {
            // An unavailable position is pushed to float.MaxValue on every axis. Its squared
            // length overflows to infinity, so any distance taken from it exceeds every real one.
            VectorToAgentInMemory = Vector3.one * float.MaxValue;
        }
        else
        {
            VectorToAgentInMemory = Position.Vector3 - fromPos;
        }
    }
}
