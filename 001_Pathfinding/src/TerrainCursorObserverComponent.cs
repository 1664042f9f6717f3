/*
 * Creates a cursor observer over the terrain grid in Start, restricted to the chosen layer, and
 * broadcasts its creation. It then advances the observer once per physics step. GameRoot's
 * TerrainGrid must exist before Start runs.
 */
using UnityEngine;

public class TerrainCursorObserverComponent : MonoBehaviour {
	
	public LayerMask targetLayer;
    private TerrainCursorObserver terrainCursorObserver;

    #region MonoBehaviour implementation

    private void Start() {
        TerrainGrid terrainGrid = GameRoot.Instance.TerrainGrid;
        terrainCursorObserver = new TerrainCursorObserver(terrainGrid, targetLayer);

        Messenger.Broadcast(MessangerMessage.TerrainCursorObserverCreated, new CreationMessage<TerrainCursorObserver>(MessangerMessage.TerrainCursorObserverCreated, terrainCursorObserver));
    }

    private void FixedUpdate() {
        terrainCursorObserver.Update();
    }

    #endregion
}
