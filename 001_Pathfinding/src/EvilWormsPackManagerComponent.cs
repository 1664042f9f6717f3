/*
 * Places a pack of EvilWorms at nest Transforms, one worm per nest slot. Start checks that there
 * are enough nests and sizes the slot array to the nest count. It then subscribes to each worm's
 * ShowingOutOfHole and Destroyed events and places each worm. Each time a worm shows out of its
 * hole, it is moved to a random nest that is free or already its own. When a worm is destroyed,
 * its handlers are removed.
 */
using System;
using UnityEngine;
/// <summary>
/// Manages a pack of EvilWorms. Ensures that each of them is at its nest.
/// </summary>
public class EvilWormsPackManagerComponent : MonoBehaviour
{
    public EvilWormComponent[] evilWorms;
    public Transform[] nestsPositions;

    private EvilWormComponent[] EvilWormAtNest {get; set;}

    private void Start()
    {
        // There must be at least as many nests as worms, so the initial placement can find a free
        // nest for each worm.
        if (evilWorms.Length > nestsPositions.Length)
        {
            throw new GameException("nestsPositions lenght must be equal or greater than evilWorms length");
        }
    
        // Slot i records the worm assigned to nestsPositions[i]; null means the nest is free.
        EvilWormAtNest = new EvilWormComponent[nestsPositions.Length];
    
        foreach (EvilWormComponent evilWorm in evilWorms)
        {
            evilWorm.Destroyed += EvilWorm_Destroyed;
            evilWorm.ShowingOutOfHole += EvilWorm_ShowingOutOfHole;

            SetRandomEvilWormNest(evilWorm);
        }
    }

    /// <summary>
    /// The nest is picked again on every appearance, so the worm can come out at a different nest
    /// each time.
    /// </summary>
    private void EvilWorm_ShowingOutOfHole(object sender, EventArgs e)
    {
        EvilWormComponent evilWorm = sender as EvilWormComponent;
        SetRandomEvilWormNest(evilWorm);
    }

    private void EvilWorm_Destroyed(object sender, EventArgs e)
    {
        EvilWormComponent evilWorm = sender as EvilWormComponent;
        // Unsubscribes so the manager keeps no handlers on a destroyed worm.
        evilWorm.Destroyed -= EvilWorm_Destroyed;
        evilWorm.ShowingOutOfHole -= EvilWorm_ShowingOutOfHole;
    }

    private void SetRandomEvilWormNest(EvilWormComponent evilWormComponent)
    {
        Transform targetNest = GetRandomFreeNestForEvilWorm(evilWormComponent);
        
        // FindIndex maps the chosen Transform back to its slot index in EvilWormAtNest.
        int nestIndex = nestsPositions.FindIndex(targetNest);
        EvilWormAtNest[nestIndex] = evilWormComponent;
        if (targetNest != null)
        {
            evilWormComponent.transform.position = targetNest.position;
            evilWormComponent.transform.rotation = targetNest.rotation;
        }
    }
    
    private Transform GetRandomFreeNestForEvilWorm(EvilWormComponent evilWormComponent)
    {
        // The search starts at a random slot and wraps around. For example, with 4 nests and
        // randomIndex 2, slots are checked in the order 2, 3, 0, 1.
        int randomIndex = UnityEngine.Random.Range(0, nestsPositions.Length);
        
        for (int i = randomIndex; i < EvilWormAtNest.Length; i++)
        {
            // A slot held by this same worm counts as free, so a worm can be given back a nest it
            // already holds.
            if (EvilWormAtNest[i] == null || EvilWormAtNest[i] == evilWormComponent)
            { return nestsPositions[i];}
        }
        
        for (int i = 0; i < randomIndex; i++)
        {
            if (EvilWormAtNest[i] == null || EvilWormAtNest[i] == evilWormComponent)
            { return nestsPositions[i];}
        }
        
        // Null is returned only when every slot holds a different worm.
        return null;
    }
}
