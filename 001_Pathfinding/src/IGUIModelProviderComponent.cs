/*
 * Abstract MonoBehaviour base, so GUI model providers can be fetched as components and asked for
 * their model.
 */
using UnityEngine;

public abstract class IGUIModelProviderComponent : MonoBehaviour
{
    public abstract GUIModel GetGUIModel();
}
