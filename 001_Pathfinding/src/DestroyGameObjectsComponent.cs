/*
 * Destroys a list of transforms in Awake or in Start, as chosen by destructionTime, either at once
 * or after time seconds through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class DestroyGameObjectsComponent : MonoBehaviour {

    public Transform[] targets;

    public float time;

    public SceneLoadMethod destructionTime = SceneLoadMethod.Start;

    protected void Awake() {
        if (destructionTime == SceneLoadMethod.Awake) {
            // Only an exact zero destroys at once. Any other value, including a negative one, goes
            // through WaitForSeconds.
            if (time == 0) {
                DoDestroy();
            }
            else {
                StartCoroutine(DoDelayedDestruction(time));
            }
        }
    }

    protected void Start() {
        if (destructionTime == SceneLoadMethod.Start) {
            if (time == 0) {
                DoDestroy();
            }
            else {
                StartCoroutine(DoDelayedDestruction(time));
            }
        }
    }

    private IEnumerator DoDelayedDestruction(float time) {
        yield return new WaitForSeconds(time);
        DoDestroy();
    }

    private void DoDestroy() {
        foreach (var target in targets) {
            // Null entries, which include targets already destroyed, are skipped.
            if (target != null) {
                target.Destroy();
            }
        }
    }
}
