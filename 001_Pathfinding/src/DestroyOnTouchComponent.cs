/*
 * On trigger or collision contact, destroys this root, the touching object, or both, each through
 * DestroyFindDestroyableUp.
 */
using UnityEngine;

public class DestroyOnTouchComponent : MonoBehaviour {

    public enum DestroyTargetType { DestroyOther, DestroyRoot, DestroyBoth }

    public GameObject root;

    public DestroyTargetType destroyTargetType;

    void Awake() {
        if (root == null) {
            // Without an assigned root, this object itself acts as the root.
            root = gameObject;
        }
    }

    private void OnTriggerEnter(Collider other) {
        DestroyAction(other.gameObject);
    }

    private void OnCollisionEnter(Collision collisionInfo) {
        DestroyAction(collisionInfo.gameObject);
    }

    /// <summary>
    /// Only one branch matches the configured type. DestroyBoth destroys the root before the other
    /// object.
    /// </summary>
    private void DestroyAction(GameObject other) {
        if (destroyTargetType == DestroyTargetType.DestroyRoot) {
            root.DestroyFindDestroyableUp();
        }
        if (destroyTargetType == DestroyTargetType.DestroyOther) {
            other.DestroyFindDestroyableUp();
        }
        if (destroyTargetType == DestroyTargetType.DestroyBoth) {
            root.DestroyFindDestroyableUp();
            other.DestroyFindDestroyableUp();
        }
    }
}
