/*
 * Spawns the prefab once at Start at the position and rotation of one randomly chosen transform,
 * or spawns nothing if the list is empty.
 */
using UnityEngine;

public class SpawnAtRandomTransformComponent : MonoBehaviour
{
    public Transform[] transforms;
    public GameObject prefab;


    void Start()
    {
        if (prefab == null)
        {
            throw new System.NullReferenceException("prefab");
        }

        if (transforms.Length == 0)
        {
            return;
        }

        // Integer Random.Range excludes the maximum, so the index stays within the array.
        Transform t = transforms[Random.Range(0, transforms.Length)];

        Instantiate(prefab, t.position, t.rotation);
    }
}
