/*
 * Feeds a total nutrition change into a target at a constant rate over a duration, one frame-time
 * slice per update.
 */
using System;
using UnityEngine;

public class NutritionThroughtTime : ITask {
    public      NutritionThroughtTime(INutrition nutrition, float ammount, float time) {
        if(nutrition == null) {
            throw new ArgumentNullException("nutrition");
        }
        // This guard keeps the rate below from dividing by zero or running backwards.
        if(time <= 0)
            throw new ArgumentOutOfRangeException("time must be greater than 0");
        Nutrition = nutrition;
        Ammount = ammount;
        Time = time;
        // For example, an amount of 6 over time 3 gives a rate of 2 per second.
        diggestionSpeed = Ammount / Time;
    }
    private INutrition Nutrition   { get; set; }
    private float      Ammount     { get; set; }
    private float      Time        { get; set; }
    private float      diggestionSpeed;
    public  TaskResult      Update(float dTime) {
        if(Nutrition.IsDestroyed) {
            return TaskResult.End;
        }
        Time -= dTime;
        // The change is applied before the end check, so the last frame still counts. With a rate
        // of 2 and 1 s frames, the calls add 2, 2 and 2. If the final frame overshoots, it still
        // uses its full frame time: time 3 with 2 s frames adds 4 and then 4.
        Nutrition.ChangeNutritionBy(diggestionSpeed * dTime);
        if(Time <= 0) {
            return TaskResult.End;
        }
        return TaskResult.Continue;
    }
    public  TaskResult      FixedUpdate(float fixedDTime) {
        return TaskResult.Continue;
    }
}
