/*
 * Watches a set of objects each frame until every one's activeSelf equals signalWhenActive. It
 * then activates and deactivates the configured lists once and disables itself, which stops
 * Update.
 */
using UnityEngine;

/// <summary>
/// Manipulate objects state based on state of other objects     
/// </summary>
public class ActivationBasedConditionComponent : MonoBehaviour
{
    public GameObject[] observedObjects = null;
    public GameObject[] objectsToActivate = null;
    public GameObject[] objectsToDeactivate = null;
    public bool signalWhenActive = true;

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // isSignaled starts true, so an empty list would otherwise fire at once. Instead it never
        // fires.
        if (this.observedObjects.Length == 0)
        {
            return;
        }

        bool isSignaled = true;
        foreach (GameObject observedObject in this.observedObjects)
        {
            // The first object that doesn't match makes the result false and ends the scan.
            isSignaled &= observedObject.activeSelf == this.signalWhenActive; 
            if (!isSignaled)
            {
                break;
            }
        }

        if (isSignaled)
        {
            foreach (GameObject objectToActivate in this.objectsToActivate)
            {
                objectToActivate.SetActive(true);
            }

            foreach (GameObject objectToDeactivate in this.objectsToDeactivate)
            {
                objectToDeactivate.SetActive(false);
            }

            // No more use
            this.enabled = false;
        }
    }
    #endregion
    #endregion 
}
