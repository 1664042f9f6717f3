/*
 * Keeps every placed structure in one change-notifying collection and mirrors each one into
 * per-type lists, so counts and typed arrays are cheap to read. AddStructure and RemoveStructure
 * only touch Structures. Its CollectionChanged event then updates the typed lists, hooks or
 * unhooks the structure's LevelChanged event, and broadcasts an added or removed message through
 * Messenger. A structure that implements several of the tested types sits in each matching list;
 * one that matches none is counted by Count but appears in no typed list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public partial class StructuresCollection
{
    /// <summary>
    /// Per-type indexes that only the CollectionChanged handler writes. They stay in step with
    /// Structures only while every change goes through that collection.
    /// </summary>
    private List<IBioLab> bioLabs = new List<IBioLab>();
    private List<ISpaceport> spaceports = new List<ISpaceport>();
    private List<IHouse> houses = new List<IHouse>();
    private List<IGuardians> guardians = new List<IGuardians>();
    private List<ITechLab> techLabs = new List<ITechLab>();
    private List<IExtractor> extractors = new List<IExtractor>();
    private List<PSITower> psiTowers = new List<PSITower>();
    private List<ICommand> commands = new List<ICommand>();
    private List<IAccumulator> accumulators = new List<IAccumulator>();
    private List<DefenceTower> defenceTowers = new List<DefenceTower>();
    private List<Silos> siloses = new List<Silos>();
    private List<Generator> generators = new List<Generator>();
    private List<WindTurbine> windTurbines = new List<WindTurbine>();
    private List<IConstructionYard> constructionYards = new List<IConstructionYard>();
    private List<ICollectibleObjectsCollector> collectibleObjectsCollectors = new List<ICollectibleObjectsCollector>();

    /// <summary>
    /// Creates the instance of the class
    /// </summary>
    public StructuresCollection()
    {
        // The subscription is made before any structure can be added, so every addition reaches
        // the typed lists.
        Structures = new ConsciousCollection<IStructure>();
        Structures.CollectionChanged += Structures_CollectionChanged;
    }

    public int Count
    {
        get
        {
            // Counts each structure once. The typed counts below can include the same structure in
            // several lists, or not at all.
            return Structures.Count;
        }
    }

    /// <summary>
    /// Contains all structures
    /// </summary>
    private ConsciousCollection<IStructure> Structures { get; set; }

    /// <summary>
    /// Each typed count is its list's size, and that list may share structures with other lists.
    /// </summary>
    public int BioLabsCount
    {
        get
        {
            return bioLabs.Count;
        }
    }

    public int SpaceportsCount
    {
        get
        {
            return spaceports.Count;
        }
    }

    public int HousesCount
    {
        get
        {
            return houses.Count;
        }
    }

    public int GuardiansCount
    {
        get
        {
            return guardians.Count;
        }
    }

    public int TechLabsCount
    {
        get
        {
            return techLabs.Count;
        }
    }

    public int ExtractorsCount
    {
        get
        {
            return extractors.Count;
        }
    }

    public int PSITowersCount
    {
        get
        {
            return psiTowers.Count;
        }
    }

    public int CommandsCount
    {
        get
        {
            return commands.Count;
        }
    }

    public int AccumulatorsCount
    {
        get
        {
            return accumulators.Count;
        }
    }

    public int DefenceTowersCount
    {
        get
        {
            return defenceTowers.Count;
        }
    }

    public int SilosesCount
    {
        get
        {
            return siloses.Count;
        }
    }

    public int GeneratorsCount
    {
        get
        {
            return generators.Count;
        }
    }

    public int WindTurbinesCount
    {
        get
        {
            return windTurbines.Count;
        }
    }

    public int ConstructionYardsCount
    {
        get
        {
            return constructionYards.Count;
        }
    }

    public int CollectibleObjectsCollectorsCount
    {
        get
        {
            return collectibleObjectsCollectors.Count;
        }
    }

    /// <summary>
    /// The typed lists are updated before the message is sent, so listeners that query this
    /// collection during the broadcast already see the change. Change types other than Added and
    /// Removed are ignored.
    /// </summary>
    private void Structures_CollectionChanged(object sender, CollectionChangedEventArgs<IStructure> args)
    {
        switch (args.CollectionChangeType)
        {
            case CollectionChangeType.Added:
                OnPlacedStructure(args.Item);
                Messenger.Broadcast(MessangerMessage.StructureAdded, new StructureAddedMessage(args.Item));
                break;
            case CollectionChangeType.Removed:
                // Removal from the typed lists and unhooking of LevelChanged also happen before
                // the StructureRemoved broadcast.
                OnRemovedStructure(args.Item);
                Messenger.Broadcast(MessangerMessage.StructureRemoved, new StructureRemovedMessage(args.Item));
                break;
        }
    }

    public void AddStructure(IStructure structure)
    {
        // The typed lists and the message follow from the CollectionChanged event, not from this
        // call directly.
        Structures.Add(structure);
    }

    public void RemoveStructure(IStructure structure)
    {
        Structures.Remove(structure);
    }

    public ReadOnlyCollection<IStructure> GetStructuresCollection()
    {
        // Callers get no Add or Remove here. Changes must go through AddStructure and
        // RemoveStructure, or the typed lists fall out of step.
        return Structures.AsReadOnly();
    }

    private void OnPlacedStructure(IStructure structure)
    {
        {
            // Each test runs independently, with no else. A structure that is both an IHouse and
            // an IExtractor, for example, is added to both houses and extractors. The class tests
            // such as PSITower or Silos also match their subclasses.
            var basicStruct = structure as IBioLab;
            if (basicStruct != null)
            {
                bioLabs.Add(basicStruct);
            }

            var spaceport = structure as ISpaceport;
            if (spaceport != null)
            {
                spaceports.Add(spaceport);
            }

            var house = structure as IHouse;
            if (house != null)
            {
                houses.Add(house);
            }

            var guardian = structure as IGuardians;
            if (guardian != null)
            {
                guardians.Add(guardian);
            }

            var techLab = structure as ITechLab;
            if (techLab != null)
            {
                techLabs.Add(techLab);
            }

            var psiTower = structure as PSITower;
            if (psiTower != null)
            {
                psiTowers.Add(psiTower);
            }

            var extractor = structure as IExtractor;
            if (extractor != null)
            {
                extractors.Add(extractor);
            }

            var command = structure as ICommand;
            if (command != null)
            {
                commands.Add(command);
            }

            var accumulator = structure as IAccumulator;
            if (accumulator != null)
            {
                accumulators.Add(accumulator);
            }

            var defenceTower = structure as DefenceTower;
            if (defenceTower != null)
            {
                defenceTowers.Add(defenceTower);
            }

            var silos = structure as Silos;
            if (silos != null)
            {
                siloses.Add(silos);
            }

            var generator = structure as Generator;
            if (generator != null)
            {
                generators.Add(generator);
            }

            var windTurbineTurbine = structure as WindTurbine;
            if (windTurbineTurbine != null)
            {
                windTurbines.Add(windTurbineTurbine);
            }

            var constructionYard = structure as IConstructionYard;
            if (constructionYard != null)
            {
                constructionYards.Add(constructionYard);
            }

            var collectibleObjectsCollector = structure as ICollectibleObjectsCollector;
            if (collectibleObjectsCollector != null)
            {
                collectibleObjectsCollectors.Add(collectibleObjectsCollector);
            }
        }

        // Attached once per Added event. OnRemovedStructure detaches the same handler, so later
        // level changes of a removed structure send no message.
        structure.LevelChanged += Structure_Level_ValueChanged;
    }

    private void OnRemovedStructure(IStructure structure)
    {
        {
            // Mirrors OnPlacedStructure test for test. List.Remove drops only the first matching
            // entry and does nothing when the structure is absent.
            var basicStruct = structure as IBioLab;
            if (basicStruct != null)
            {
                bioLabs.Remove(basicStruct);
            }

            var spaceport = structure as ISpaceport;
            if (spaceport != null)
            {
                spaceports.Remove(spaceport);
            }

            var house = structure as IHouse;
            if (house != null)
            {
                houses.Remove(house);
            }

            var guardian = structure as IGuardians;
            if (guardian != null)
            {
                guardians.Remove(guardian);
            }

            var techLab = structure as ITechLab;
            if (techLab != null)
            {
                techLabs.Remove(techLab);
            }

            var psiTower = structure as PSITower;
            if (psiTower != null)
            {
                psiTowers.Remove(psiTower);
            }

            var extractor = structure as IExtractor;
            if (extractor != null)
            {
                extractors.Remove(extractor);
            }

            var command = structure as ICommand;
            if (command != null)
            {
                commands.Remove(command);
            }

            var accumulator = structure as IAccumulator;
            if (accumulator != null)
            {
                accumulators.Remove(accumulator);
            }

            var defenceTower = structure as DefenceTower;
            if (defenceTower != null)
            {
                defenceTowers.Remove(defenceTower);
            }

            var silos = structure as Silos;
            if (silos != null)
            {
                siloses.Remove(silos);
            }

            var generator = structure as Generator;
            if (generator != null)
            {
                generators.Remove(generator);
            }

            var windTurbineTurbine = structure as WindTurbine;
            if (windTurbineTurbine != null)
            {
                windTurbines.Remove(windTurbineTurbine);
            }

            var constructionYard = structure as IConstructionYard;
            if (constructionYard != null)
            {
                constructionYards.Remove(constructionYard);
            }

            var collectibleObjectsCollector = structure as ICollectibleObjectsCollector;
            if (collectibleObjectsCollector != null)
            {
                collectibleObjectsCollectors.Remove(collectibleObjectsCollector);
            }
        }

        structure.LevelChanged -= Structure_Level_ValueChanged;
    }

    private void Structure_Level_ValueChanged(object sender, ValueChangedEventArgs<int> args)
    {
        // The sender is passed on as IStructure; a sender of any other type yields a message that
        // carries null.
        Messenger.Broadcast(MessangerMessage.StructureUpgraded, new StructureUpgradedMessage(sender as IStructure));
    }

    /// <summary>
    /// Returns all spawned Accumulators
    /// </summary>
    public IAccumulator[] GetAccumulators()
    {
        // ToArray builds a new array on each call, so callers may keep or change it without
        // touching the list. The elements are still the same structure objects.
        return accumulators.ToArray();
    }

    /// <summary>
    /// Returns all spawned Generators
    /// </summary>
    public Generator[] GetGenerators()
    {
        return generators.ToArray();
    }

    /// <summary>
    /// Returns all spawned houses
    /// </summary>
    public IHouse[] GetHouses()
    {
        return houses.ToArray();
    }

    /// <summary>
    /// Returns all spawned Spaceports
    /// </summary>
    public ISpaceport[] GetSpaceports()
    {
        return spaceports.ToArray();
    }

    /// <summary>
    /// Returns all spawned WindTurbines
    /// </summary>
    public WindTurbine[] GetWindTurbines()
    {
        return windTurbines.ToArray();
    }

    /// <summary>
    /// Returns all spawned BioLabs
    /// </summary>
    public IBioLab[] GetBioLabs()
    {
        return bioLabs.ToArray();
    }

    /// <summary>
    /// Returns all spawned Commands
    /// </summary>
    public ICommand[] GetCommands()
    {
        return commands.ToArray();
    }

    /// <summary>
    /// Returns all spawned DefenceTowers
    /// </summary>
    public DefenceTower[] GetDefenceTowers()
    {
        return defenceTowers.ToArray();
    }

    /// <summary>
    /// Returns all spawned Extractors
    /// </summary>
    public IExtractor[] GetExtractors()
    {
        return extractors.ToArray();
    }

    /// <summary>
    /// Returns all spawned Guardians
    /// </summary>
    public IGuardians[] GetGuardians()
    {
        return guardians.ToArray();
    }

    /// <summary>
    /// Returns all spawned PSITowers
    /// </summary>
    public PSITower[] GetPSITowers()
    {
        return psiTowers.ToArray();
    }

    /// <summary>
    /// Returns all spawned Silos
    /// </summary>
    public Silos[] GetSiloses()
    {
        return siloses.ToArray();
    }

    /// <summary>
    /// Returns all spawned TechLabs
    /// </summary>
    public ITechLab[] GetTechLabs()
    {
        return techLabs.ToArray();
    }

    /// <summary>
    /// Returns all spawned ConstructionYards
    /// </summary>
    public IConstructionYard[] GetConstructionYards()
    {
        return constructionYards.ToArray();
    }

    /// <summary>
    /// Returns all spawned CollectibleObjectsCollectors
    /// </summary>
    public ICollectibleObjectsCollector[] GetCollectibleObjectsCollectors()
    {
        return collectibleObjectsCollectors.ToArray();
    }

    public IStructure[] GetAllPlayerStructures()
    {
        // Used only as the starting capacity of the list below. List grows past it when needed, so
        // this sum affects allocation but not the result.
        int playerStructuresCount = AccumulatorsCount + BioLabsCount + CommandsCount + SpaceportsCount +
                                    DefenceTowersCount + ExtractorsCount + GuardiansCount + HousesCount +
                                    PSITowersCount + SilosesCount + SpaceportsCount + TechLabsCount +
                                    WindTurbinesCount + ConstructionYardsCount + CollectibleObjectsCollectorsCount;

        List<IStructure> list = new List<IStructure>(playerStructuresCount);
        // A structure that matches several types is appended once per list here. Something that is
        // both an IHouse and an ICommand, for example, gives two entries.
        list.AddRange(GetAccumulators());
        list.AddRange(GetBioLabs());
        list.AddRange(GetDefenceTowers());
        list.AddRange(GetExtractors());
        list.AddRange(GetGuardians());
        list.AddRange(GetPSITowers());
        list.AddRange(GetSiloses());
        list.AddRange(GetSpaceports());
        list.AddRange(GetTechLabs());
        list.AddRange(GetWindTurbines());
        list.AddRange(GetHouses());
        list.AddRange(GetCommands());
        list.AddRange(GetGenerators());
        list.AddRange(GetConstructionYards());
        list.AddRange(GetCollectibleObjectsCollectors());

        // The HashSet removes those repeats so each structure appears once. The resulting order
        // comes from set enumeration and need not match the AddRange order. Structures that sit in
        // no typed list are not returned.
        HashSet<IStructure> hash = new HashSet<IStructure>(list);
        IStructure[] uniqueList = new IStructure[hash.Count];
        hash.CopyTo(uniqueList);

        return uniqueList;
    }
}
