using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// J6 spawn characters, J7 character AI, J8 combat, death and the special creatures.
/// </summary>
public class CharacterTests : GameTest
{
    [Fact]
    public void CreateCharacterMessageSpawnsAndCountsTheCharacter()
    {
        var root = Loaded();
        EngineHost.Build(() => Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker)));

        var worker = Kit.Spawn(CharacterType.MimsWorker, Vector3.zero);
        EngineHost.Step(0.02f);

        Assert.Equal(CharacterType.MimsWorker, worker.CharacterType);
        Assert.IsType<GenericCharacterAgentAI>(worker.AgentAI);
        Assert.Equal(1, root.ObjectsManager.CharactersManager.MimsWorkersCount.Value);
        Assert.Equal(1, root.ObjectsManager.CharactersManager.MimsCount.Value);
    }

    [Fact]
    public void AWorkerSeeingAPredatorRemembersItAndEscapes()
    {
        Loaded();
        EngineHost.Build(() => Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker), Kit.Character(CharacterType.Bear, AIType.Predator)));
        var worker = Kit.Spawn(CharacterType.MimsWorker, Vector3.zero);
        var bear = Kit.Spawn(CharacterType.Bear, new Vector3(0f, 0f, 4f));
        EngineHost.Run(0.2f);

        var ai = (GenericCharacterAgentAI)worker.AgentAI;
        Assert.Same(bear, ai.ThreatsMemory.GetClosest().Object);
        Assert.IsType<EscapeBehavior>(ai.Behavior);
    }

    [Fact]
    public void APredatorStrongerThanAWorkerKillsIt()
    {
        var root = Loaded();
        var bearPrefab = Kit.Character(CharacterType.Bear, AIType.Predator);
        bearPrefab.GetComponent<AnimalModelComponent>().attackDamage = 200;
        EngineHost.Build(() => Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker), bearPrefab));
        var events = new List<string>();
        Messenger.AddListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, m => events.Add("dies"));
        Messenger.AddListener<DestroyedMessage<ICharacter>>(MessangerMessage.CharacterDestroyed, m => events.Add("destroyed"));
        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(0f, 0f, 2f));
        Kit.Spawn(CharacterType.Bear, Vector3.zero);

        for (int i = 0; i < 1000 && !worker.IsDestroyed; i++)
        {
            EngineHost.Step(0.02f);
        }

        Assert.True(worker.IsDestroyed);
        Assert.Equal(new[] { "dies", "destroyed" }, events);
        Assert.Equal(0, root.ObjectsManager.CharactersManager.MimsWorkersCount.Value);
    }
}
