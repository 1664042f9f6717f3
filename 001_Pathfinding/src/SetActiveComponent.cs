/*
 * In Awake, sets every non-null object in the list to activeState, skipping empty slots.
 */
using UnityEngine;


public class SetActiveComponent : MonoBehaviour
{
    public GameObject[] gameObjects;
    public bool activeState = true;
    
    void Awake()
    {
        foreach(GameObject gameObject in gameObjects)
        {
            if(gameObject != null)
            {
                gameObject.SetActive(activeState);
            }
        }
    }
}
