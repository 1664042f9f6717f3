/*
 * Logs the object's name when the mouse pointer enters or leaves it.
 */
using UnityEngine;

public class GUIComponent : MonoBehaviour
{
    void OnMouseEnter()
    {
        Debug.Log("MouseEntered " + gameObject.name);
    }

    void OnMouseExit()
    {
        Debug.Log("MouseExited " + gameObject.name);
    }
}
