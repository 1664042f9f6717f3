/*
 * Calls a delegate assigned from code when the component starts, passing the component itself. If
 * no delegate is set by then, Start does nothing.
 */
using System;
using UnityEngine;

public class DelegatedMonoBehaviourComponent : MonoBehaviour {

     public Action<MonoBehaviour> StartDelegate {
        get;
        set;
    }

    void Start() {
        if (StartDelegate != null) {
            StartDelegate(this);
        }
    }
}
