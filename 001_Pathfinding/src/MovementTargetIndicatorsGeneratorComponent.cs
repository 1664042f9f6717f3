using UnityEngine;

/// <summary>
/// Spawns a copy of the indicator prefab, unrotated, at the position carried by each spawn
/// indicator message. Awake refuses to run without a prefab, so a missing prefab fails at load time
/// rather than at the first message.
/// </summary>
public class MovementTargetIndicatorsGeneratorComponent : MonoBehaviour {

    public GameObject movementTargetIndicatorPrefab;
    #region MonoBehaviour implementation

    private void Awake() {
        if(movementTargetIndicatorPrefab == null) {
            throw new System.NullReferenceException("movementTargetIndicatorPrefab");
        }
        Messenger.AddListener<SpawnMovementTargetIndicatorMessage>(MessangerMessage.SpawnMovementTargetIndicator, Messenger_SpawnMovementTargetIndicator);
    }

    private void Messenger_SpawnMovementTargetIndicator(SpawnMovementTargetIndicatorMessage message) {
        Instantiate(movementTargetIndicatorPrefab, message.Position, Quaternion.identity);
    }

    #endregion
}
