/*
 * AI sight sensing: distance, view angle and occlusion tests against a layer mask, plus memories
 * of threats, prey and collectibles.
 */
using UnityEngine;

public interface ISensesAI
{
    float SightDistance { get; }
    float SightAngle { get; }

    LayerMask SightOcclusionLayerMask { get; }

    MemoryAboutSensedObjects ThreatsMemory { get; }
    MemoryAboutSensedObjects PreysMemory { get; }
    MemoryAboutCollectibles CollectiblesMemory { get; }

    bool IsPointInDistance(Vector3 point);
    bool IsPointInDistance(Vector3 point, float pointSize);
    bool IsPointInAngle(Vector3 point);
    bool IsPointOccluded(Vector3 point);
    /// <summary>
    /// Combined check that reports occlusion and the raycast hit through out parameters.
    /// </summary>
    bool IsPointInSensorium(Vector3 point, bool checkOcclusion, out bool occluded, out RaycastHit hitInfo);
}
