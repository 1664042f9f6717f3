/*
 * At start, sets the referenced dezintegrator's IsWorking value to this component's flag. Awake
 * requires the reference to be set.
 */
using UnityEngine;

public class SetDezintegratorIsWorkingComponent : MonoBehaviour {

	public DezintegratorComponent dezintegratorToSet;
	public bool isWorking;
	
	void Awake() {
		if (dezintegratorToSet == null) {
            throw new System.NullReferenceException("dezintegratorToSet");
		}
	}
	
	void Start() {
		dezintegratorToSet.IsWorking.Value = this.isWorking;
	}
}
