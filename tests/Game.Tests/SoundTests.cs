/*
 * Checks the sound manager and the components that drive it by building small scenes, stepping the
 * engine and reading back the audio sources that are playing for a sound name. Each test first
 * registers clips through `MenuKit.Sound`, inside `EngineHost.Build`, so they exist before
 * anything asks for them. Volumes are then checked at set times, because fades, pauses and pitch
 * only show up as the engine advances. Between them, the tests cover click and hover sounds, pause
 * handling, registration errors, positional fading, zone-based and camera-based ambients, scripted
 * sequences and sounds tied to an owner's lifetime.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Sound: registration, playing, volume, pause, GUI, ambient and scripted sounds.
/// </summary>
public class SoundTests : GameTest
{
    [Fact]
    public void AClickPlaysItsSoundAtItsVolumeUntilTheClipEnds()
    {
        var root = Loaded();
        // A global volume of 0.8 scales the button's base volume of 0.5, so the playing source is
        // expected at 0.8 × 0.5 = 0.4.
        root.SoundManager.Volume = 0.8f;
        OnClickPlaySoundComponent button = null;
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.ButtonClick1, 0.5f);
            button = MenuKit.Clickable<OnClickPlaySoundComponent>("Button", new Vector3(0f, 1f, 0f));
            button.actionSound.soundName = SoundName.ButtonClick1;
            button.actionSound.baseVolume = 0.5f;
        });

        Kit.Click(button);

        var sound = Assert.Single(MenuKit.Playing(SoundName.ButtonClick1));
        // The source's name joins the pooled source name with the sound name, which is how
        // `MenuKit.Playing` can find it by name.
        Assert.Equal("AudioSource(Clone)_ButtonClick1", sound.name);
        Assert.True(sound.isPlaying);
        Assert.Equal(0.4f, sound.volume, 3);
        // After half a second of engine time the one-shot click is expected to have stopped and
        // left the playing list.
        EngineHost.Run(0.5f);
        Assert.Empty(MenuKit.Playing(SoundName.ButtonClick1));
    }

    [Fact]
    public void PauseHoldsTheGamesSoundsAndTheTimeScaleSetsTheirPitch()
    {
        var sounds = Loaded().SoundManager;
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.ObjectSelect, 0.2f);
            MenuKit.Sound(SoundName.ButtonClick1, 0.2f);
        });
        // A time scale of 0.5 becomes the pitch of an ordinary sound; the `ignorePause` sound
        // keeps pitch 1 and is not tied to game time.
        Time.timeScale = 0.5f;
        sounds.PlaySound(new SoundInfo(SoundName.ObjectSelect, true));
        sounds.PlaySound(new SoundInfo(new SoundInfoData { soundName = SoundName.ButtonClick1, ignorePause = true }, true));
        // One step lets the manager apply pitch to the new sources before they are read.
        EngineHost.Step(0.02f);
        Assert.Equal(0.5f, MenuKit.Playing(SoundName.ObjectSelect)[0].pitch);
        Assert.Equal(1f, MenuKit.Playing(SoundName.ButtonClick1)[0].pitch);

        // While paused, the ordinary sound is held and is still listed after half a second, but
        // the `ignorePause` sound runs to its end.
        GameRoot.Instance.PauseGame();
        EngineHost.Run(0.5f);
        Assert.Single(MenuKit.Playing(SoundName.ObjectSelect));
        Assert.Empty(MenuKit.Playing(SoundName.ButtonClick1));

        // After resuming, the held sound plays out its remaining time and is gone after half a
        // second more.
        GameRoot.Instance.ResumeGame();
        EngineHost.Run(0.5f);
        Assert.Empty(MenuKit.Playing(SoundName.ObjectSelect));
    }

    [Fact]
    public void OnlyRegisteredSoundsWithASourceTypePlay()
    {
        var sounds = Loaded().SoundManager;
        var clip = AudioClip.Create("clip", 1000, 1, 1000, false);
        // Playing a sound that has not been registered throws, and so does registering `_none`.
        Assert.Throws<GameException>(() => sounds.PlaySound(new SoundInfo(SoundName.ObjectSelect)));
        Assert.Throws<GameException>(() => sounds.RegisterSound(SoundName._none, clip));
        sounds.RegisterSound(SoundName.ObjectSelect, clip);
        // Registering the same name twice throws, so each sound name maps to a single clip.
        Assert.Throws<GameException>(() => sounds.RegisterSound(SoundName.ObjectSelect, clip));
        // Even a registered clip throws when asked for a `LongRange` source, so a source of the
        // requested type must also be available.
        Assert.Throws<GameException>(() => sounds.PlaySound(new SoundInfo(SoundName.ObjectSelect, AudioSourceType.LongRange)));
    }

    [Fact]
    public void ASoundInViewFadesInBesideTheListenerAndOutOfViewFadesOut()
    {
        var sounds = Loaded().SoundManager;
        EngineHost.Build(() => MenuKit.Sound(SoundName.Event1, 10f));
        var source = new GameObject("Source").transform;
        // With a generator radius of zero, the sound's position follows the `source` transform
        // every frame.
        sounds.PlaySound(new SoundInfo(SoundName.Event1) { Position = new Vector3Transform(source), SoundGeneratorRadius = 0f });
        var sound = MenuKit.Playing(SoundName.Event1)[0];

        EngineHost.Step(0.1f);
        // After the first 0.1 s step, the fade-in is expected at 0.3; half a second later it has
        // reached full volume, 1.
        Assert.Equal(0.3f, sound.volume, 3);
        // The source is placed in the camera's local space, next to the listener, rather than at
        // the world position of the emitter.
        Assert.Equal(Camera.main.transform.InverseTransformPoint(source.position), sound.transform.position);
        EngineHost.Run(0.5f);
        Assert.Equal(1f, sound.volume);

        // Moving the emitter to z = −30 takes it out of view, and half a second later the sound is
        // expected to have faded to 0.
        source.position = new Vector3(0f, 0f, -30f);
        EngineHost.Run(0.5f);
        Assert.Equal(0f, sound.volume);
    }

    [Fact]
    public void TheGUIPlaysASoundOnHoverUntilLeftAndOnItsModelsAction()
    {
        Loaded();
        ControlComponent button = null;
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.ButtonClick1, 1f);
            MenuKit.Sound(SoundName.ButtonClick2, 1f);
            button = MenuKit.Clickable<ControlComponent>("Button", new Vector3(0f, 1f, 0f));
            // The model name ties this control to the `InGameMenuOpen` GUI model, whose action
            // plays ButtonClick1 through `GUIModelActionSoundComponent`.
            button.gameObject.AddComponent<GameGUIModelNameProviderComponent>().guiModelName = GameGUIModels.InGameMenuOpen;
            button.gameObject.AddComponent<SimpleActionButtonControlComponent>();
            button.gameObject.AddComponent<GUIModelActionSoundComponent>().soundInfoData.soundName = SoundName.ButtonClick1;
            button.gameObject.AddComponent<OnHoverPlaySoundComponent>().hoverSound.soundName = SoundName.ButtonClick2;
        });

        // Hovering plays only the hover sound; the action sound waits for the click.
        MenuKit.Hover(button);
        Assert.Single(MenuKit.Playing(SoundName.ButtonClick2));
        Assert.Empty(MenuKit.Playing(SoundName.ButtonClick1));
        Kit.Click(button);
        Assert.Single(MenuKit.Playing(SoundName.ButtonClick1));

        // Moving the mouse to the screen origin leaves the button, and within 0.04 s the hover
        // sound is expected to stop.
        EngineHost.SetMousePosition(Vector3.zero);
        EngineHost.Run(0.04f);
        Assert.Empty(MenuKit.Playing(SoundName.ButtonClick2));
    }

    [Fact]
    public void ZonesAroundTheCameraSetTheirLoopsAndTheFallbackTakesTheRest()
    {
        Loaded();
        var camera = Camera.main.transform.position;
        // Each zone ambient is expected to keep exactly one looping source per sound name.
        AudioSource Loop(SoundName name) => Assert.Single(MenuKit.Playing(name));
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.Event1, 1f);
            MenuKit.Sound(SoundName.Event2, 1f);
            MenuKit.Sound(SoundName.hint_1, 1f);
            var sphere = new GameObject("Sphere").AddComponent<SphericalAudioZoneComponent>();
            // The camera sits 9 units from the sphere's centre, inside its radius of 10 but
            // outside its full-influence radius of 10 × 0.5 = 5.
            sphere.transform.position = camera + new Vector3(9f, 0f, 0f);
            sphere.radius = 10f;
            sphere.perfectInfluenceRadiusRatio = 0.5f;
            var ambient = new GameObject("Ambient").AddComponent<AudioZonesBasedAmbientComponent>();
            ambient.audioZonesData = new[] { Zones(SoundName.Event1, sphere.transform) };
            ambient.fallbackSound.soundName = SoundName.Event2;

            var ellipsoid = new GameObject("Ellipsoid").AddComponent<EllipsoidAudioZoneComponent>();
            ellipsoid.transform.position = camera + new Vector3(0f, 0f, 2f);
            ellipsoid.radius = new Vector3(4f, 4f, 4f);
            ellipsoid.perfectInfluenceRadiusRatio = 0.1f;
            // This ambient has no fallback, so only the ellipsoid's loop plays for it; its camera
            // is 2 units into a radius of 4 with a full-influence ratio of 0.1.
            new GameObject("AmbientWithoutFallback").AddComponent<AudioZonesBasedAmbientComponent>().audioZonesData = new[] { Zones(SoundName.hint_1, ellipsoid.transform) };
        });
        EngineHost.Step(0.02f);

        // 0.2 equals (10 − 9) / (10 − 5) for the sphere, and the fallback takes the remainder, 1 −
        // 0.2 = 0.8.
        Assert.Equal(0.2f, Loop(SoundName.Event1).volume, 3);
        Assert.Equal(0.8f, Loop(SoundName.Event2).volume, 3);
        // 0.75 / 0.9 equals (1 − (2/4)²) / (1 − 0.1) for the ellipsoid.
        Assert.Equal(0.75f / 0.9f, Loop(SoundName.hint_1).volume, 3);
    }

    [Fact]
    public void ZoomingTheRotationalCameraOutCrossFadesToTheFarAmbient()
    {
        Loaded();
        var camera = Camera.main;
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.Event1, 1f);
            MenuKit.Sound(SoundName.Event2, 1f);
            var rig = new GameObject("CameraRig");
            var animation = rig.AddComponent<Animation>();
            animation.AddClip(Kit.Clip("smoothPitch", 1f), "smoothPitch");
            animation.AddClip(Kit.Clip("smoothRotation", 1f), "smoothRotation");
            // The rig carries the smoothPitch and smoothRotation clips beside the
            // `RotationalCamera`, with the main camera parented under the rig as its child camera.
            rig.AddComponent<RotationalCamera>().childCamera = camera;
            camera.transform.parent = rig.transform;
            var ambient = new GameObject("Ambient").AddComponent<RotationalCameraBasedAmbientComponent>();
            ambient.nearAmbientSound.soundName = SoundName.Event1;
            ambient.farAmbientSound.soundName = SoundName.Event2;
        });
        // At the starting zoom, the near ambient plays at full volume and the far one at 0; both
        // loops are already running.
        EngineHost.Run(0.04f);
        Assert.Equal(1f, MenuKit.Playing(SoundName.Event1)[0].volume);
        Assert.Equal(0f, MenuKit.Playing(SoundName.Event2)[0].volume);

        // A negative scroll zooms out, and after two seconds the volumes are expected to have
        // fully swapped.
        EngineHost.SetAxis("Mouse ScrollWheel", -1f);
        EngineHost.Run(2f);

        Assert.Equal(0f, MenuKit.Playing(SoundName.Event1)[0].volume);
        Assert.Equal(1f, MenuKit.Playing(SoundName.Event2)[0].volume);
    }

    [Fact]
    public void ScriptedSoundsPlayInSequenceOnStartAndOnActivation()
    {
        Loaded();
        GameObject activated = null;
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.Event1, 0.1f);
            MenuKit.Sound(SoundName.Event2, 1f);
            MenuKit.Sound(SoundName.hint_1, 0.1f);
            MenuKit.Sound(SoundName.hint_2, 1f);
            var sequence = new GameObject("Sequence").AddComponent<SequenceSoundControllerComponent>();
            // The sequence plays its sounds in order, with `pauseTime` between them; only Event1
            // is expected in the first step.
            sequence.pauseTime = 0.1f;
            sequence.soundInfoDataCollection.sounds = new[]
            {
                new SoundInfoData { soundName = SoundName.Event1 }, new SoundInfoData { soundName = SoundName.Event2 }
            };
            new GameObject("Spawn").AddComponent<SpawnSoundComponent>().soundInfoData.soundName = SoundName.hint_1;
            // Both the spawn component and the random-spawn component play hint_1 on start, so two
            // sources of it are expected.
            new GameObject("SpawnRandom").AddComponent<SpawnRandomSoundComponent>().soundInfoDataList = new[] { new SoundInfoData { soundName = SoundName.hint_1 } };
            activated = new GameObject("Activated");
            activated.AddComponent<SoundWhenActivatedComponent>().soundData.soundName = SoundName.hint_2;
            // The object is deactivated during the build, so its sound must not play until it is
            // activated.
            activated.SetActive(false);
        });
        EngineHost.Step(0.02f);
        Assert.Single(MenuKit.Playing(SoundName.Event1));
        Assert.Equal(2, MenuKit.Playing(SoundName.hint_1).Length);
        Assert.Empty(MenuKit.Playing(SoundName.hint_2));

        EngineHost.Run(0.2f);
        // At 0.22 s, none of the started sounds is expected to be playing, not even the sequence's
        // second one.
        Assert.Empty(MenuKit.Playing(SoundName.Event1));
        Assert.Empty(MenuKit.Playing(SoundName.Event2));
        Assert.Empty(MenuKit.Playing(SoundName.hint_1));
        activated.SetActive(true);
        // By 0.52 s, the sequence's second sound is playing, and activation has started hint_2.
        EngineHost.Run(0.3f);
        Assert.Single(MenuKit.Playing(SoundName.Event2));
        Assert.Single(MenuKit.Playing(SoundName.hint_2));

        // Deactivating the object is expected to stop its sound within a second, and each
        // reactivation starts it again in the next step.
        activated.SetActive(false);
        EngineHost.Run(1f);
        Assert.Empty(MenuKit.Playing(SoundName.hint_2));
        activated.SetActive(true);
        EngineHost.Step(0.02f);
        Assert.Single(MenuKit.Playing(SoundName.hint_2));
    }

    [Fact]
    public void APlaySoundComponentFadesInOnStartAndOutWhenDisabled()
    {
        Loaded();
        PlaySoundComponent player = null;
        EngineHost.Build(() =>
        {
            MenuKit.Sound(SoundName.Event1, 1f);
            player = new GameObject("Player").AddComponent<PlaySoundComponent>();
            player.soundInfoData.soundName = SoundName.Event1;
            // Looping plus the fade flags make the player fade in on start and fade out, rather
            // than stop, when disabled or enabled.
            player.loop = player.smoothAmplifyOnStart = player.enableDisableAware = player.smoothEnableDisable = true;
            player.smoothAmplifySpeed = player.smoothDimnishSpeed = 2f;
        });
        EngineHost.Run(0.26f);
        // With an amplify speed of 2 per second, the volume after 0.26 s is 2 × 0.26 = 0.52; by
        // 0.56 s it is capped at 1.
        Assert.Equal(0.52f, player.SoundData.Volume, 3);
        EngineHost.Run(0.3f);
        Assert.Equal(1f, player.SoundData.Volume);

        // At a diminish speed of 2, going from 1 to 0 takes 0.5 s, so 0.6 s is enough; the sound
        // stays alive so the player can bring it back.
        player.gameObject.SetActive(false);
        EngineHost.Run(0.6f);
        Assert.Equal(0f, player.SoundData.Volume);
        Assert.False(player.SoundData.IsDestroyed);
    }

    [Fact]
    public void ASoundLivingWithItsOwnerFadesOutOverTheGivenTime()
    {
        var sounds = Loaded().SoundManager;
        EngineHost.Build(() => MenuKit.Sound(SoundName.Event1, 10f));
        var owner = new Destroyable();
        var sound = sounds.PlaySound(new SoundInfo(SoundName.Event1));
        // The owner-bound controller is not kept; destroying the owner alone starts the 0.5 s
        // fade-out.
        new SoundLifeControlledByOwner(sound, owner, 0.5f);

        owner.Destroy();
        EngineHost.Run(0.26f);
        // 0.26 s into a 0.5 s fade from 1, the volume is 1 − 0.26 / 0.5 = 0.48, and after 0.52 s
        // the sound is destroyed.
        Assert.Equal(0.48f, sound.Volume, 3);
        EngineHost.Run(0.26f);
        Assert.True(sound.IsDestroyed);
    }

    /// <summary>
    /// Builds one zone entry in which a single transform drives a single looping sound.
    /// </summary>
    private static AudioZonesBasedAmbientComponent.AudioZonesData Zones(SoundName name, Transform zone)
    {
        return new AudioZonesBasedAmbientComponent.AudioZonesData { soundInfoData = new SoundInfoData { soundName = name }, audioZones = new[] { zone } };
    }
}
