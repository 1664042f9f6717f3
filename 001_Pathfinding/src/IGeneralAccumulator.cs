/*
 * An availability flag interface and a health contract: current and maximum health, dead, healthy
 * and recovery-need flags, and change events for health, maximum health and healthiness.
 */
using System;
public interface IAvailable { bool IsAvailable { get; } }
public interface IHealth
{
    event EventHandler<ValueChangedEventArgs<float>> HealthChanged;
    event EventHandler<ValueChangedEventArgs<bool>> IsHealthyChanged;
    event EventHandler<ValueChangedEventArgs<float>> MaxHealthChanged;
    bool IsDead { get; }
    bool IsHealthy { get; }
    float MaxHealth { get; set; }
    float Health { get; set; }
    bool IsInNeedForRecovery { get; }
}
