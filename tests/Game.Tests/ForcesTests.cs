using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ScriptingKit;

/// <summary>
/// J32 forces, environment and disasters: wind, vector fields and forces, and the hazards that act
/// on what is in their reach.
/// </summary>
public class ForcesTests : GameTest
{
    [Fact]
    public void WindTurnsAVortexSwirlsAMeteorHitsAndAFireBurnsUntilRainPutsItOut()
    {
        Rigidbody crate = null;
        Level(() =>
        {
            var wind = new GameObject("Wind").AddComponent<SetWindSpeedComponent>();
            wind.minWindSpeed = 1f;
            wind.maxWindSpeed = 2f;
            var vortex = new GameObject("Vortex").AddComponent<VortexVectorFieldComponent>();
            vortex.transform.position = new Vector3(-4f, 0f, -4f);
            vortex.verticalValueCoefByHeightRatio = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            vortex.insideValueCoefByHeightRatio = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            var mover = vortex.gameObject.AddComponent<MoveBodyInVectorFieldComponent>();
            mover.vectorField = vortex;
            mover.triggerComponent = Area("VortexArea", new Vector3(-4f, 2.5f, -4f), new Vector3(10f, 5f, 10f));
            crate = Crate("Crate", new Vector3(-2f, 0.25f, -4f));
        });
        var wind = GameRoot.Instance.EnvironmentManager.WindVelocity;
        var speeds = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Run(1f, 0.1f);
            speeds.Add(wind.Value.magnitude);
            if (i == 3)
            {
                var offset = Flat(crate.position - new Vector3(-4f, 0f, -4f));
                Assert.InRange(Vector3.Angle(Vector3.right, offset), 60f, 180f);
                Assert.InRange(offset.magnitude, 1.5f, 3f);
            }
        }
        Assert.All(speeds, s => Assert.InRange(s, 1f, 2f));
        Assert.True(speeds.Max() - speeds.Min() > 0.1f);

        var worker = Kit.Spawn(CharacterType.MimsWorker, new Vector3(5.5f, 0f, -3.5f));
        float full = worker.CharacterModel.Health;
        EngineHost.Build(() =>
        {
            var shower = new GameObject("Shower").AddComponent<MeteorShowerComponent>();
            shower.transform.position = new Vector3(4.5f, 0f, -3.5f);
            shower.duration = 0.01f;
            shower.flightDuration = 1f;
            shower.meteorPrefab = Meteor();
            shower.areaRadius = 0f;
            shower.spawnRelativePosition = new Vector3(0f, 20f, 0f);
            shower.spawnRelativePositionPrecision = Vector3.zero;
        });
        EngineHost.Run(1.5f);
        Assert.InRange(worker.CharacterModel.Health, 1f, full - 1f);
        Assert.Null(GameObject.Find("Meteor(Clone)"));

        float hit = worker.CharacterModel.Health;
        EngineHost.Build(() =>
        {
            var flames = Area("Fire", worker.Position + Vector3.up * 0.5f, new Vector3(2f, 1f, 2f));
            var fire = flames.gameObject.AddComponent<FireComponent>();
            fire.damagePerSecond = 5f;
            fire.fireTrigger = flames;
        });
        EngineHost.Run(2f);
        Assert.True(worker.CharacterModel.Health < hit);
        EngineHost.Build(() =>
        {
            var rain = new GameObject("Rain").AddComponent<RainSpellComponent>();
            rain.transform.position = worker.Position;
            rain.targetLayer = 1 | 1 << Kit.CharactersLayer;
        });
        EngineHost.Run(1f);
        Assert.Null(GameObject.Find("Fire"));
        float putOut = worker.CharacterModel.Health;
        EngineHost.Run(3f);
        Assert.Equal(putOut, worker.CharacterModel.Health);
    }

    private static GameObject Meteor()
    {
        var meteor = EngineHost.CreatePrefab("Meteor");
        var falling = meteor.AddComponent<FallingMeteorComponent>();
        var rock = new GameObject("Stone");
        rock.transform.parent = meteor.transform;
        falling.meteorCollider = rock.AddComponent<SphereCollider>();
        rock.AddComponent<Rigidbody>();
        falling.meteorModel = rock.transform;
        falling.meteorTail = new GameObject("Tail").AddComponent<ParticleSystem>();
        falling.meteorTail.transform.parent = rock.transform;
        falling.onHitPrefab = EngineHost.CreatePrefab("Blast");
        var blast = falling.onHitPrefab.AddComponent<BlastComponent>();
        blast.targetLayer = 1 << Kit.CharactersLayer;
        blast.explosionMaxDamage = 30;
        blast.range = 4f;
        blast.autoDestroy = true;
        return meteor;
    }

    private static Rigidbody Crate(string name, Vector3 position)
    {
        var crate = new GameObject(name);
        crate.transform.position = position;
        crate.AddComponent<SphereCollider>().radius = 0.25f;
        return crate.AddComponent<Rigidbody>();
    }
}
