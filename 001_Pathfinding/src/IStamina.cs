/*
 * Stamina with settable current and maximum values, rest and exhaustion states, and change events
 * for the value, the maximum and exhaustion.
 */
using UnityEngine;
using System;

public interface IStamina
{
    event EventHandler<ValueChangedEventArgs<float>> StaminaChanged;
    event EventHandler<ValueChangedEventArgs<bool>> IsExhaustedChanged;
    event EventHandler<ValueChangedEventArgs<float>> MaxStaminaChanged;

    bool IsInNeedForRest { get; }
    bool IsRested { get; }
    bool IsExhausted { get; }

    float MaxStamina { get; set; }

    float Stamina { get; set; }
}
