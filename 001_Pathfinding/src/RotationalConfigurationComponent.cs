/*
 * Runs a rotation puzzle. Each button moves its rotational set on to the next element, and only
 * that element stays active. After every change, each objects configuration whose required active
 * and inactive objects match runs its activation actions. Buttons pair with sets by array index,
 * so each button needs a set at the same index. Start sizes the index array, subscribes to the
 * buttons and applies the first state, in which element 0 of each set is active.
 */
using UnityEngine;
using System;

public class RotationalConfigurationComponent : MonoBehaviour {

    public PerformActionOnColliderListenerComponent[] buttons;
    public RotationalSet[] rotationalSets;
    public ObjectsConfiguration[] objectsConfigurations;

    /// <summary>
    /// One current element index per rotational set. All of them start at 0.
    /// </summary>
    private int[] RotationalElementsCurrentIndexes { get; set; }

    void Start() {
        this.RotationalElementsCurrentIndexes = new int[this.rotationalSets.Length];
        RegisterButtons();
        UpdateState();
    }

    void RegisterButtons() {
        foreach (var listener in this.buttons) {
            if (listener != null) {
                listener.ActionPerformed += Button_ActionPerformed;
            }
        }
    }

    void DeregisterButtons() {
        foreach (var listener in this.buttons) {
            if (listener != null) {
                listener.ActionPerformed -= Button_ActionPerformed;
            }
        }
    }

    void Button_ActionPerformed(object sender, PerformActionOnColliderListenerComponent.PerformActionOnColliderListenerEventArgs e) {
        // The button that fired is found by its position in buttons, and that position is also
        // used as the set index.
        int aIndex = Array.IndexOf(this.buttons, (sender as PerformActionOnColliderListenerComponent));
        this.RotationalElementsCurrentIndexes[aIndex]++;
        // Wraps around: a set of 3 elements goes 0, 1, 2 and back to 0.
        if (this.RotationalElementsCurrentIndexes[aIndex] >= this.rotationalSets[aIndex].elements.Length) {
            this.RotationalElementsCurrentIndexes[aIndex] = 0;
        }
        UpdateState();
    }

    void UpdateState() {

        // Every element is switched on or off, active only at the current index. Null slots are
        // skipped but still count as positions, so when the current index points at a null, no
        // element of that set is active.
        for (int i = 0; i < this.rotationalSets.Length; i++) {
            int r = this.RotationalElementsCurrentIndexes[i];
            for (int j = 0; j < this.rotationalSets[i].elements.Length; j++) {
                if (this.rotationalSets[i].elements[j] != null) {
                    this.rotationalSets[i].elements[j].gameObject.SetActive(r == j);
                }
            }
        }

        // Configurations are checked in array order, reading activeInHierarchy at the time of each
        // check. An action run by an earlier configuration can therefore change the result for a
        // later one in the same pass.
        foreach (ObjectsConfiguration e in this.objectsConfigurations) {
            if (e.IsConditionFulfilled()) {
                e.DoAction();
            }
        }
    }

    [Serializable]
    public class ObjectsConfiguration {
        public bool doOnce;
        public Transform[] activeObjects;
        public Transform[] inactiveObjects;

        public GameObjectsActivation activateOnResolved;
        public GameObjectsActivation deactivateOnResolved;

        public bool Done { get; set; }

        /// <summary>
        /// Null transforms are ignored, and an empty list counts as met, so a configuration with
        /// both lists empty fires on every update.
        /// </summary>
        public bool IsConditionFulfilled() {
            Func<bool> areObjectsActive = () => {
                foreach (Transform t in this.activeObjects) {
                    if (t != null && !t.gameObject.activeInHierarchy) {
                        return false;
                    }
                }
                return true;
            };
            Func<bool> areObjectsInactive = () => {
                foreach (Transform t in this.inactiveObjects) {
                    if (t != null && t.gameObject.activeInHierarchy) {
                        return false;
                    }
                }
                return true;
            };
            return areObjectsActive() && areObjectsInactive();
        }

        public void DoAction() {
            // Without doOnce, the actions run again on every update in which the condition holds,
            // such as each later button press.
            if (this.doOnce && this.Done) {
                return;
            }
            this.activateOnResolved.Activate();
            this.deactivateOnResolved.Activate();
            this.Done = true;
        }
    }

    [Serializable]
    public class RotationalSet {
        public Transform[] elements;
    }
}
