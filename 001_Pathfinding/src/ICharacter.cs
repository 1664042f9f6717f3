/*
 * Contract for a game character: type, selectability, AI, group socket, model, pathfinding Seeker,
 * layer, root object, position, orientation and size, ticked by Update and FixedUpdate. It also
 * keeps a store of data keyed by any object, with a generic getter returning the value typed as T.
 * The file defines how characters relate, as Neutral, Ally, Prey or Threat, and lists the
 * character types.
 */
using UnityEngine;
public interface ICharacter : IDestroyable, IDestroyed
{
    bool Enabled { get; set; }
    IValueObject<bool> IsSelectable { get; }
    CharacterType CharacterType { get; }
    IAgentAI AgentAI { get; set; }
    CharactersGroupSocket Group { get; }
    AnimalModelComponent CharacterModel { get; set; }
    Seeker Seeker { get; set; }
    LayerMask CharactersLayer { get; set; }
    GameObject AgentRoot { get; }
    Vector3 Position { get; set; }
    Quaternion Orientation { get; }
    Vector3 BodyCenter { get; }
    Vector3 Forward { get; }
    bool IsPositionValid { get; set; }
    float Size { get; }
    void Update(float dTime);
    void FixedUpdate(float dTime);
    bool TryGetAssociatedData(object key, out object data);
    bool TryGetAssociatedData<T>(object key, out T data);
    void AddAssociatedData(object key, object value);
    bool RemoveAssociatedData(object key);
}
public enum CharactersRelation { Neutral, Ally, Prey, Threat }
public enum CharacterType
{
    /// <summary>
    /// undefined is pinned to 0, so default(CharacterType) is undefined and MimsWorker follows at
    /// 1.
    /// </summary>
    undefined = 0,
    MimsWorker, MimsGuardian, Chicken, Jelozaur, Rabbit, Sheep, Buggle, Worm, Frog, Spider,
    Mantis, Bear, MimsFantom, MimsZombie, Astronaut, MimsPredditor, MimsOfficer, MimsCaptain, MimsShaman,
    MimsFarmer, RabbitFantom, CarnivorousPlant, GodAnimal, DinoFox, Shade
}
