/*
 * Game event types, visibility flags and the event contract: type, visibility, activation state,
 * time to activation, a per-frame Update and an always-visible flag.
 */
using System;
public enum GameEventType { _unknown, Transporter, Pests, Predators, MeteorShower, Earthquake, Tornado, AcidRain, EvilPlants, Zombie, Rain, Dragon }
/// <summary>
/// CloseFuture is 1, MiddleFuture 2 and FarFuture 4, so close plus far is 5.
/// </summary>
[Flags]
public enum GameEventVisibility
{
    CloseFuture = 1 << 0,
    MiddleFuture = 1 << 1,
    FarFuture = 1 << 2,
}
public interface IGameEvent : IDestroyed
{
    GameEventType EventType { get; }
    GameEventVisibility GameEventVisibility { get; }
    bool IsActivated { get; }
    float TimeToActivation { get; }
    void Update(float dTime);
    bool AlwaysVisible { get; }
}
