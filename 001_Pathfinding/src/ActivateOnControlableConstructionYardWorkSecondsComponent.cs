/*
 * Fires a list of timed activations from the running seconds of a construction yard found in the
 * scene. Each fixed step reads the yard's current construction seconds, runs every entry whose
 * threshold has been reached, and then drops those entries. Each entry therefore acts at most
 * once, and the component does nothing once the list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Activate game objects when the controllable construction yard has worked for specified seconds.
/// </summary>
public class ActivateOnControlableConstructionYardWorkSecondsComponent : MonoBehaviour
{
    public List<ActivationOnWorkSeconds> activationChain = null;

    [Serializable]
    public class ActivationOnWorkSeconds
    {
        public float workSeconds = 0;
        public Transform[] targets = null;
        public bool activeToSet = true;

        #region Public Methods

        /// <summary>
        /// Does the activation.
        /// </summary>
        public void DoActivation()
        {
            // Null arrays and null elements are skipped. activeToSet may be false, so an entry can
            // hide objects as well as show them.
            if (this.targets != null)
            {
                foreach (Transform target in this.targets)
                {
                    if (target != null)
                    {
                        target.gameObject.SetActive(activeToSet);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Gets or sets the controllable construction yard.
    /// </summary>
    /// <value>
    /// The controllable construction yard.
    /// </value>
    private ControlableConstructionYardStructureGeneratorComponent ControllableConstructionYard
    {
        get;
        set;
    }

    #region Private Methods

    /// <summary>
    /// Fixed update.
    /// </summary>
    private void FixedUpdate()
    {
        if (activationChain.Count == 0)
        {
            return;
        }

        // The yard is looked up lazily, and the search repeats every fixed step until one is
        // found.
        if (Equals(ControllableConstructionYard, null))
        {
            this.ControllableConstructionYard = FindObjectOfType<ControlableConstructionYardStructureGeneratorComponent>();
        }

        if (ControllableConstructionYard != null)
        {
            float currentWorkSeconds = ControllableConstructionYard.CurrentConstructionSeconds;
            foreach (ActivationOnWorkSeconds activation in activationChain)
            {
                if (activation.workSeconds <= currentWorkSeconds)
                {
                    activation.DoActivation();
                }
            }

            // This uses the same test as the loop, so exactly the entries just fired are removed.
            // With thresholds 5 and 10 at 7 seconds, only the 5-second entry fires and goes.
            this.activationChain.RemoveAll(x => x.workSeconds <= currentWorkSeconds);
        }
    }

    #endregion
}
