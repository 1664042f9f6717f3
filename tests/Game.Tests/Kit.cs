using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prefabs and scene objects the tests add to the example level, made as a level designer would set
/// them in the inspector.
/// </summary>
public static class Kit
{
    public const int CharactersLayer = ExampleLevel.SelectableLayer;

    /// <summary>
    /// A character prefab: capsule body on the ground, model with the animation clips, AI of the type.
    /// </summary>
    public static GameObject Character(CharacterType type, AIType aiType)
    {
        var prefab = EngineHost.CreatePrefab(type.ToString());
        prefab.layer = CharactersLayer;
        var collider = prefab.AddComponent<CapsuleCollider>();
        collider.radius = 0.3f;
        collider.height = 1f;
        collider.center = new Vector3(0f, 0.5f, 0f);
        var body = prefab.AddComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotation;
        var model = prefab.AddComponent<AnimalModelComponent>();
        model.characterType = type;
        model.characterCollider = collider;
        prefab.AddComponent<Animation>();
        model.die = Clip("die", 1f);
        model.attack = Clip("attack", 0.5f);
        model.build = Clip("build", 1f);
        model.walk = Clip("walk", 1f);
        model.run = Clip("run", 1f);
        model.idle = Clip("idle", 1f);
        model.eat = Clip("eat", 1f);
        model.sightDistance = 10f;
        model.sightOcclusionLayerMask = 1 << ExampleLevel.TerrainLayer;
        model.collectAngle = 30f;
        model.attackDistance = 1.5f;
        model.attackDamage = 10;
        model.timeToAttack = 0.2f;
        model.attackAngle = 45f;
        model.sensingLayers = 1 << CharactersLayer;
        model.traversableTags = new Pathfinding.TagMask(-1, -1);
        var character = prefab.AddComponent<GenericCharacterComponent>();
        character.aIType = aiType;
        character.charactersLayer = 1 << CharactersLayer;
        character.animalModelComponent = model;
        character.seeker = prefab.AddComponent<Seeker>();
        prefab.AddComponent<CharacterOrdersMenuModelProviderComponent>();
        prefab.AddComponent<CharacterSelectionAwareComponent>().canGetOrders = true;
        return prefab;
    }

    public static AnimationClip Clip(string name, float length)
    {
        var clip = new AnimationClip { name = name };
        clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, length, 0f));
        return clip;
    }

    /// <summary>
    /// The characters creator with the prefabs it may create, and the technology data characters read.
    /// </summary>
    public static void Characters(params GameObject[] prefabs)
    {
        var creator = new GameObject("CharactersCreator").AddComponent<CharactersCreatorComponent>();
        creator.creatableCharacters = prefabs.Select(p => new CharactersCreatorComponent.CharacterPrefab
        {
            characterType = p.GetComponent<AnimalModelComponent>().characterType,
            characterPrefab = p
        }).ToArray();
        Technologies(TechnologyName.SkillSuperThrow, TechnologyName.SkillPositiveHumor, TechnologyName.SkillSixthSense,
            TechnologyName.CheapShot, TechnologyName.MultiShot, TechnologyName.StrongShot);
    }

    public static void Technologies(params TechnologyName[] names)
    {
        var holder = new GameObject("Technologies");
        foreach (var name in names)
        {
            var data = holder.AddComponent<TechnologyDataComponent>();
            data.technologyName = name;
            data.data = new TechnologyData { values = new[] { 1f, 1f } };
        }
    }

    /// <summary>
    /// Asks for a character with the game's creation message and returns it.
    /// </summary>
    public static ICharacter Spawn(CharacterType type, Vector3 position)
    {
        ICharacter created = null;
        Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(new CharacterCreationData { CharacterType = type },
            new Vector3Wrapper(position), new QuaternionWrapper(Quaternion.identity), c => created = c));
        return created;
    }

    /// <summary>
    /// Registers a clip of a second for each sound, as a level's RegisterSoundNameComponents do.
    /// </summary>
    public static void Sounds(params SoundName[] names)
    {
        var sounds = new GameObject("Sounds");
        foreach (var name in names)
        {
            var sound = sounds.AddComponent<RegisterSoundNameComponent>();
            sound.soundName = name;
            sound.audioClip = AudioClip.Create(name.ToString(), 44100, 1, 44100, false);
        }
    }

    /// <summary>
    /// The player's click where the main camera sees the point: the mouse moves there for a frame, then
    /// the button is pressed for a frame and released for a frame.
    /// </summary>
    public static void Click(Vector3 point, int button = 0)
    {
        EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(point));
        EngineHost.Step(0.02f);
        EngineHost.SetMouseButton(button, true);
        EngineHost.Step(0.02f);
        EngineHost.SetMouseButton(button, false);
        EngineHost.Step(0.02f);
    }

    public static void Click(Component target)
    {
        Click(target.transform.position);
    }
}
