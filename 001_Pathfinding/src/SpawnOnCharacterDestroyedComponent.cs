/*
 * Listens for the global character-destroyed message and spawns prefab for each destroyed
 * character that passes targetPredicate, placing it at this object or at specifiedTransform. Start
 * checks the settings and then registers the listener. OnDestroy removes the listener, and the
 * handler returns early once the application has started quitting.
 */
using UnityEngine;

public class SpawnOnCharacterDestroyedComponent : MonoBehaviour
{
    #region Instance fields

    public CharacterPredicatesCollection targetPredicate;

    public GameObject prefab;

    public TransformMode spawnTransformMode;

    public Transform specifiedTransform;

    #endregion

    #region Unity callbacks

    private void Start()
    {
        if (prefab == null)
        {
            throw new System.NullReferenceException("prefab");
        }

        if (spawnTransformMode == TransformMode.Specified &&
            specifiedTransform == null)
        {
            throw new GameException("specifiedTransform has to be set when using TransformMode.Specified");
        }

        // Target mode is refused at start. Because the throw comes before AddListener, a component
        // set to Target never receives destroyed messages.
        if (spawnTransformMode == TransformMode.Target)
        {
            throw new GameException("TransformMode.Target not allowed as spawn place");
        }

        Messenger.AddListener<DestroyedMessage<ICharacter>>(
            MessangerMessage.CharacterDestroyed,
            Messenger_CharacterDestroyed);
    }

    #endregion

    private void Messenger_CharacterDestroyed(DestroyedMessage<ICharacter> message)
    {
        // Destroyed messages that arrive during application shutdown are ignored, so nothing new
        // is instantiated while the scene is torn down.
        if (isQuitting)
        {
            return;
        }

        var normalCharacter = message.GetObject();

        if (targetPredicate.Result(normalCharacter))
        {
            // These zero position and identity rotation values are kept if the mode matches none
            // of the cases below.
            var spawnPosition = Vector3.zero;
            var spawnOrientation = Quaternion.identity;
            switch (spawnTransformMode)
            {
                case TransformMode.Owner:
                    spawnPosition = transform.position;
                    spawnOrientation = transform.rotation;

                    break;
                case TransformMode.Specified:
                    spawnPosition = specifiedTransform.position;
                    spawnOrientation = specifiedTransform.rotation;

                    break;
                case TransformMode.Target:
                    spawnPosition = normalCharacter.Position;
                    spawnOrientation = normalCharacter.Orientation;

                    break;
            }

            Instantiate(prefab, spawnPosition, spawnOrientation);
        }
    }

    /// <summary>
    /// This flag is set by OnApplicationQuit and is the first thing the handler checks.
    /// </summary>
    private bool isQuitting = false;
    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    #region Unity callbacks

    private void OnDestroy()
    {
        // This removes the listener added in Start, using the same message type, message id and
        // handler.
        Messenger.RemoveListener<DestroyedMessage<ICharacter>>(
            MessangerMessage.CharacterDestroyed,
            Messenger_CharacterDestroyed);
    }

    #endregion
}
