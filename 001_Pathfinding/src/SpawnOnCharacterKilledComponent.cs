/*
 * Spawns prefab whenever a character-dies message reports a character that passes targetPredicate.
 * The placement depends on spawnTransformMode, which defaults to the dead character's own position
 * and orientation. Start checks the prefab and transform settings before registering the listener,
 * and OnDestroy removes that listener.
 */
using UnityEngine;

public class SpawnOnCharacterKilledComponent : MonoBehaviour
{
    #region Instance fields

    public CharacterPredicatesCollection targetPredicate;

    public GameObject prefab;

    public Transform specifiedTransform;

    public TransformMode spawnTransformMode = TransformMode.Target;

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
            // A throw here skips the registration below, so a misconfigured component never reacts
            // to deaths.
            throw new GameException("specifiedTransform has to be set when using TransformMode.Specified");
        }

        // This listener is removed in OnDestroy.
        Messenger.AddListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, CharacterDies);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<CharacterDiesMessage>(MessangerMessage.CharacterDies, CharacterDies);
    }

    #endregion

    private void CharacterDies(CharacterDiesMessage message)
    {
        var normalCharacter = message.Character;

        // Target mode is allowed here, unlike in the destroyed-message spawner. The placement is
        // read from the character carried by the message.
        if (targetPredicate.Result(normalCharacter))
        {
            // This fallback placement stays in effect if the mode matches no case.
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
}
