/*
 * Connects objects made by the listed spawners to a vector field. On each spawn event, if the new
 * object has a MoveTransformInVectorFieldComponent, that component gets this vector field and a
 * fallback target chosen at random.
 */
using UnityEngine;

public class TransformsInVectorFieldComponent : MonoBehaviour {

	public IVectorFieldComponent vectorField;
	public Transform[] fallbackTargets;
	public SpawnGameObjectComponent[] objectSpawns;
	
	void Start() {
		Register();
	}

    void Register() {
        foreach (var spawn in this.objectSpawns) {
            if (spawn != null) {
                spawn.ObjectSpawned += SpawnGameObject_ObjectSpawned;
            }
        }
    }

    void Deregister() {
        foreach (var spawn in this.objectSpawns) {
            if (spawn != null) {
                spawn.ObjectSpawned -= SpawnGameObject_ObjectSpawned;
            }
        }
    }

	void SpawnGameObject_ObjectSpawned (object sender, SpawnGameObjectComponent.ObjectSpawndEventArgs e) {
		GameObject go = e.GameObject;
		SetSpawnedObjectData(go);
	}
	
	void SetSpawnedObjectData (GameObject go) {
		MoveTransformInVectorFieldComponent moveTransInVectorField = go.GetComponent<MoveTransformInVectorFieldComponent>();
		if(moveTransInVectorField != null) {
			// Random.Range with int arguments leaves out the maximum, so with 3 targets the index
			// is 0, 1 or 2. An empty array gives a null fallback.
			Transform fallbackTarget = this.fallbackTargets.Length > 0 ? fallbackTargets[UnityEngine.Random.Range(0, fallbackTargets.Length)] : null;
			moveTransInVectorField.fallbackTarget = fallbackTarget;
			moveTransInVectorField.vectorField = this.vectorField;
		}
	}
}
