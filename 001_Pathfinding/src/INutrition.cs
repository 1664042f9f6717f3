/*
 * Nutrition level with a maximum, changed by a relative amount rather than set.
 */
using UnityEngine;

public interface INutrition : IDestroyed
{
    float CurrentNutrition { get; }
    float MaxNutrition { get; }

    void ChangeNutritionBy(float amount);

}
