/*
 * Drives the GameRoot singleton from Unity's frame loop. Awake reinitializes it and pushes the
 * inspector layer masks into its config. Update, LateUpdate and FixedUpdate then forward their
 * delta times to it.
 */
using UnityEngine;

public class GameRootComponent : MonoBehaviour
{
    private GameRoot gameRoot;
    public LayerMask guiLayerMask;
    public LayerMask triggersLayerMask;
    public LayerMask selectingLayerMask;

    // Use this for initialization
    void Awake()
    {
        GameRoot.Reinitialize();
        // The instance is cached after Reinitialize, so the per-frame calls use the freshly built
        // root.
        this.gameRoot = GameRoot.Instance;

        GameRoot.Instance.Config.SetGUILayerMask(this.guiLayerMask);
        GameRoot.Instance.Config.SetTriggersLayerMask(this.triggersLayerMask);
        GameRoot.Instance.Config.SetSelectingLayerMask(this.selectingLayerMask);
    }

    // Update is called once per frame
    void Update()
    {
        this.gameRoot.Update(Time.deltaTime);
    }

    void LateUpdate()
    {
        this.gameRoot.LateUpdate(Time.deltaTime);
    }

    void FixedUpdate()
    {
        // Uses the fixed timestep rather than the frame delta.
        this.gameRoot.FixedUpdate(Time.fixedDeltaTime);
    }
}
