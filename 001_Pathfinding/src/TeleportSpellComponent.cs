/*
 * Teleports characters in range in two phases. OnStart picks characters that pass the predicates
 * and have a destination, tags each with TeleportData as associated data, freezes its rigidbody,
 * signals its locomotion lock and spawns the visuals. OnTakeAction moves each tagged character
 * that is still enabled and not destroyed, restores its constraints and lock, and removes the tag.
 * It then optionally relocates loose fruits, gems and rocks and destroys the spell object.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeleportSpellComponent : RangedSpellComponent
{
    /// <summary>
    /// Any value other than these two makes GetDestinationPoint fail.
    /// </summary>
    public enum DestinationType
    {
        PSITower = 0,
        RandomWalkableCell = 1,
    }

    public GameObject teleportInVisualPrefab;
    public GameObject teleportOutVisualPrefab;

    public LayerMask targetLayer;
    public CharacterPredicatesCollection targets;

    public DestinationType destinationType;
    /// <summary>
    /// Collectible kinds moved by TeleportOtherObjects; with all three false the collectible scan
    /// is skipped.
    /// </summary>
    public bool teleportFruits;
    public bool teleportGems;
    public bool teleportRocks;

    /// <summary>
    /// Characters frozen in OnStart and released in OnTakeAction; each entry is also attached to
    /// its character as associated data.
    /// </summary>
    List<TeleportData> charactersToTeleport = new List<TeleportData>();

    protected override void OnStart()
    {
        base.OnStart();
        
        var sourcePosition = Transform.position;
        
        // Characters are chosen at start, not when the action is taken, so one that enters range
        // in between is not teleported.
        var colliders = PhysicsUtils.OverlapSphereFix(sourcePosition, range, targetLayer.value);

        for (int i = 0; i < colliders.Length; i++)
        {
            var rigidbody = colliders[i].rigidbody;
            if (rigidbody != null)
            {
                var characterComponent = rigidbody.transform.FindComponentUp<ICharacterComponent>();
                if (characterComponent != null && characterComponent.Character != null)
                {
                    if (targets.Result(characterComponent.Character))
                    {
                        var character = characterComponent.Character;

                        var newTeleportData = new TeleportData(character);
                        // The destination is fixed now so its out visual can be shown early; a
                        // character with no destination is left untouched.
                        if (GetDestinationPoint(characterComponent.Character.CharacterModel.PathfindingTags, out newTeleportData.destination))
                        {
                            TeleportData teleportData;
                            // A character already tagged by another teleport keeps that tag, and
                            // this new TeleportData is dropped before Immobilize runs.
                            if (character.TryGetAssociatedData(typeof(TeleportData), out teleportData))
                            {
                                // Already registered for teleport
                                continue;
                            }

                            character.AddAssociatedData(typeof(TeleportData), newTeleportData);
                            // Freezing follows the tag so that OnTakeAction's Mobilize and tag
                            // removal pair with it.
                            newTeleportData.Immobilize();
                            charactersToTeleport.Add(newTeleportData);

                            if (teleportInVisualPrefab != null)
                            {
                                Instantiate(teleportInVisualPrefab, characterComponent.Character.Position, Quaternion.identity);
                            }
                        }
                    }
                }
            }
        }

        // With nobody to teleport, a single in visual marks the spell position instead.
        if (charactersToTeleport.Count == 0 && teleportInVisualPrefab != null)
        {
            Instantiate(teleportInVisualPrefab, sourcePosition, Quaternion.identity);
        }

        foreach (var teleportData in charactersToTeleport)
        {
            // One out visual per destination, placed before anyone has moved.
            Instantiate(teleportOutVisualPrefab, teleportData.destination, Quaternion.identity);
        }
    }

    protected override void OnTakeAction()
    {
        base.OnTakeAction();

        foreach (var teleportData in charactersToTeleport)
        {
            var character = teleportData.Character;
            // Destroyed characters keep their TeleportData; disabled ones are released without
            // being teleported.
            if (character.IsDestroyed)
            {
                continue;
            }
            if (!character.Enabled)
            {
                teleportData.Mobilize();
                character.RemoveAssociatedData(typeof(TeleportData));
                continue;
            }

            // Disable AI to allow teleport the character
            character.AgentAI.Behavior = null;
            
            // Position is set while the FreezeAll constraints from OnStart are still on; Mobilize
            // below restores the original ones.
            character.Position = teleportData.destination;

            // Restore binded AI or command
            teleportData.Mobilize();
            character.RemoveAssociatedData(typeof(TeleportData));
        }

        // Collectibles come from a fresh overlap at the spell position when the action is taken,
        // unlike characters, which were gathered in OnStart.
        TeleportOtherObjects(teleportFruits, teleportGems, teleportRocks);

        ObjectUtils.Destroy(gameObject);
    }

    void TeleportOtherObjects(bool fruits, bool gems, bool rocks)
    {
        if (!fruits && !gems && !rocks)
        {
            return;
        }

        // Find all collectibles in range
        var collectibles = new HashSet<CollectibleObjectComponent>();

        var sourcePosition = Transform.position;

        var colliders = PhysicsUtils.OverlapSphereFix(sourcePosition, range, targetLayer.value);

        for (int i = 0; i < colliders.Length; i++)
        {
            var rigidbody = colliders[i].rigidbody;
            if (rigidbody != null)
            {
                // Check collectable object
                var collectibleObjectComponent = rigidbody.transform.FindComponentUp<CollectibleObjectComponent>();
                // Skips objects with no collectible data, objects marked not collectible and
                // objects being carried.
                if (collectibleObjectComponent == null || collectibleObjectComponent.CollectibleObject == null)
                {
                    continue;
                }
                if (!collectibleObjectComponent.CollectibleObject.IsCollectible || collectibleObjectComponent.CollectibleObject.IsCarried)
                {
                    continue;
                }

                // Relies on the fruit types forming a contiguous range in the enum from RedFruit
                // to VioletFruit.
                if (fruits && collectibleObjectComponent.CollectibleObject.CollectibleType >= CollectibleType.RedFruit && collectibleObjectComponent.CollectibleObject.CollectibleType <= CollectibleType.VioletFruit)
                {
                    collectibles.Add(collectibleObjectComponent);
                    continue;
                }
                if (gems && collectibleObjectComponent.CollectibleObject.CollectibleType == CollectibleType.Gem)
                {
                    collectibles.Add(collectibleObjectComponent);
                    continue;
                }
                if (rocks && collectibleObjectComponent.CollectibleObject.CollectibleType == CollectibleType.Rock)
                {
                    collectibles.Add(collectibleObjectComponent);
                    continue;
                }
            }
        }

        foreach (var collectible in collectibles)
        {
            // Find new position for teleportation
            Vector3 pos;
            // Collectibles pass pathfinding tags 0; with RandomWalkableCell each gets its own
            // random cell, and with PSITower all share the nearest tower's cell.
            if (!GetDestinationPoint(0, out pos))
            {
                continue;
            }

            // Move him by difference to get his original offset position
            var diff = collectible.CollectibleObject.Rigidbody.position - sourcePosition;

            Vector3 newPos;
            // pos + diff keeps the offset from the spell centre, e.g. a collectible 2 units east
            // of it lands 2 units east of the destination. An approximated in-cell position
            // replaces it when the grid provides one.
            if (GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(pos + diff, out newPos))
            {
                pos = newPos;
            }
            // Teleport him
            collectible.CollectibleObject.Rigidbody.position = pos;
        }
    }

    /// <summary>
    /// Fails with destinationPos set to the spell position when no PSI tower exists, and to
    /// Vector3.zero for an unknown destination type.
    /// </summary>
    bool GetDestinationPoint(uint pathfindingTags, out Vector3 destinationPos)
    {
        if (destinationType == DestinationType.PSITower)
        {
            var sourcePosition = Transform.position;

            var psiTowers = GameRoot.Instance.StructuresCollection.GetPSITowers();
            if (psiTowers.Length == 0)
            {
                destinationPos = sourcePosition;
                return false;
            }

            // Squared distance ranks towers the same as true distance without a square root, and
            // the chosen tower's cell centre becomes the destination.
            var psiTower = psiTowers.MinBy(x => (x.Position - sourcePosition).sqrMagnitude);
            GameRoot.Instance.TerrainGrid.GetCellCenterPoint(psiTower.Cell, out destinationPos);
            return true;
        }
        else if (destinationType == DestinationType.RandomWalkableCell)
        {
            // Find walkable cell in grid with max (100) tries
            return GetRandomWalkableCellCenter(100, pathfindingTags, out destinationPos);
        }

        destinationPos = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Samples up to tries random cells; Random.Range with int bounds excludes the maximum, so x
    /// covers 0 to xRes - 1 and z covers 0 to zRes - 1. A cell is accepted only if it is walkable
    /// for the given tags and its centre can be computed. Once all tries fail, cellCenter is
    /// Vector3.zero.
    /// </summary>
    bool GetRandomWalkableCellCenter(int tries, uint pathfindingTags, out Vector3 cellCenter)
    {
        var terrainGrid = GameRoot.Instance.TerrainGrid;
        var movementGrid = GameRoot.Instance.MovementGrid;
        var placementGrid = GameRoot.Instance.PlacementGrid;

        int xMax = terrainGrid.gridData.xRes;
        int zMax = terrainGrid.gridData.zRes;

        for (; tries > 0; tries--)
        {
            var cell = new Cell(Random.Range(0, xMax), Random.Range(0, zMax));

            if (movementGrid.IsWalkable(cell, pathfindingTags) && terrainGrid.GetCellCenterPoint(cell, out cellCenter))
            {
                return true;
            }
        }
        cellCenter = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Records what the teleport changes so it can be undone: the rigidbody constraints at
    /// construction time and, for movement AIs, a locomotion semaphore access.
    /// </summary>
    class TeleportData
    {
        public TeleportData(ICharacter character)
        {
            Character = character;

            // Captured before Immobilize overwrites them with FreezeAll, so Mobilize can put the
            // original set back.
            Constraints = Character.AgentRoot.rigidbody.constraints;

            var ai = Character.AgentAI as IMovementAI;
            if (ai != null)
            {
                // AIs that are not IMovementAI get no lock, and for them only the constraints are
                // changed.
                this.LocomotionLock = ai.LocomotionSuspended.GetSemaphoreAccess();
            }
        }

        public ICharacter Character { get; protected set; }
        public Vector3 destination;
        public RigidbodyConstraints Constraints { get; protected set; }
        public SemaphoreAccess LocomotionLock { get; protected set; }
        
        public void Immobilize()
        {
            // This signal should prevent new AI behaviors(commands) to be run while teleporting
            // and should allow particle spell to work correctly (and show visual)
            if (LocomotionLock != null)
            {
                LocomotionLock.Signal();
            }

            Character.AgentRoot.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
        public void Mobilize()
        {
            // Release lock to restore character behaviour
            if (LocomotionLock != null)
            {
                LocomotionLock.Release();
            }

            // Restores the constraints captured at construction, replacing whatever they were set
            // to while frozen.
            Character.AgentRoot.rigidbody.constraints = Constraints;
        }
    }
}
