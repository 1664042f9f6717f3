/*
 * On click, turns the target object off and straight back on, which leaves it active whether it
 * was active before or not.
 */
using UnityEngine;

public class OnClickDisableEnableObjectComponent : MonoBehaviour {

    public GameObject targetObject;

    void OnMouseDown() {
        if (targetObject != null) {
            targetObject.SetActive(false);
            targetObject.SetActive(true);
        }
    }
}
