/*
 * Memory about one sensed object: whether it can be sensed, base and current lifetime with a
 * reset, squared distance, a sensorium flag, and a stored vector to the agent computed from a
 * given position.
 */
using UnityEngine;
public interface IMemoryUnitAboutSensedObject
{
    bool CanObjectBeSensed { get; }

    object Object { get; }
    float BaseLifetime { get; }
    float Lifetime { get; set; }
    float SqrDistance { get; }
    bool IsInSensorium { get; set; }

    Vector3 VectorToAgentInMemory { get; }
    void CalculateVectorToAgent(Vector3 fromPos);
    void ResetLiftime();
}
