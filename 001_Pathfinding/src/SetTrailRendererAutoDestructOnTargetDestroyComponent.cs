/*
 * Polls the observed transform each frame and, once it reads as null, sets the trail renderer's
 * autodestruct flag and disables itself so this happens only once.
 */
using UnityEngine;

public class SetTrailRendererAutoDestructOnTargetDestroyComponent : MonoBehaviour
{

    public Transform observed;

    public TrailRenderer trailRenderer;
    public bool setAutodestructTo = true;

    void Awake()
    {
        if (trailRenderer == null)
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }
        if (trailRenderer == null)
        {
            throw new GameException("trailRenderer not specified and not present on object");
        }
    }

    void Update()
    {
        // An unassigned observed triggers this on the first Update.
        if (observed == null)
        {
            trailRenderer.autodestruct = setAutodestructTo;
            enabled = false;
        }
    }
}
