using UnityEngine;
using Xunit;

/// <summary>
/// J11 collect resources, J12 energy, J13 costs and prerequisites.
/// </summary>
public class EconomyTests : GameTest
{
    private static GameRoot Economy()
    {
        var root = Loaded();
        EngineHost.Build(() =>
        {
            Kit.Characters(Kit.Character(CharacterType.MimsWorker, AIType.Worker));
            Kit.Technologies(TechnologyName.TechnologyFarm, TechnologyName.TechnologyElectricity);
            EconomyKit.Sounds(SoundName.ExtractorWork, SoundName.GeneratorWork, SoundName.CapsuleLaunch, SoundName.CapsuleLand);
        });
        return root;
    }

    [Fact]
    public void AWorkerThrowsAFruitIntoTheExtractorForBiomass()
    {
        var root = Economy();
        EconomyKit.Place<Silos>(EconomyKit.Silos(100), 1, 14);
        var extractor = EconomyKit.Place<Extractor>(EconomyKit.Extractor(), 4, 10);
        Kit.Spawn(CharacterType.MimsWorker, EconomyKit.At(4, 4));
        var fruit = EconomyKit.Drop(EconomyKit.Collectible(CollectibleType.BioFruit, 10), EconomyKit.At(7, 5));

        EngineHost.Run(20f);

        Assert.NotNull(extractor);
        Assert.Equal(100, root.ResourcesManager.BioMassStorageManager.MaxAmmount.Value);
        Assert.Equal(10, root.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value);
        Assert.True(fruit.IsDestroyed);
    }

    [Fact]
    public void APlantRipensItsFruitAndTheDroppedFruitDecays()
    {
        Economy();
        var fruitPrefab = EconomyKit.Collectible(CollectibleType.BioFruit, 10);
        fruitPrefab.GetComponent<CollectibleObjectComponent>().lifespan = 2f;
        EngineHost.Build(() =>
        {
            var plant = new GameObject("Plant").AddComponent<FruitPlantComponent>();
            plant.transform.position = EconomyKit.At(2, 2);
            plant.growth = Kit.Clip("growth", 1f);
            plant.gameObject.AddComponent<Animation>().AddClip(plant.growth, "growth");
            plant.initialAgeRatio = 1f;
            plant.fruit = fruitPrefab;
            plant.fruitGrowTime = 2f;
            plant.newFruitGrowMaxPause = 0f;
            EconomyKit.Child("socket1", plant.gameObject, new Vector3(0f, 1f, 0f));
        });

        EngineHost.Run(1f);
        var fruit = (Fruit)Object.FindObjectOfType<CollectibleObjectComponent>().CollectibleObject;
        Assert.InRange(fruit.GetGrowthRatio(), 0.4f, 0.6f);
        Assert.False(fruit.IsCollectible);

        EngineHost.Run(1.1f);
        Assert.True(fruit.IsFullyGrown);
        Assert.True(fruit.IsCollectible && fruit.IsDecaying);

        EngineHost.Run(2.5f);
        Assert.True(fruit.IsDestroyed);
    }
}
