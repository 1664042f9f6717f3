/*
 * Exposes the inspector-assigned controls data, converted to IInfoWindowData on each request.
 */
using UnityEngine;

public class InGameMenuControlsInfoWindowDataProviderComponent : MonoBehaviour
{
    public InfoWindowDataObject controlsData;

    public IInfoWindowData GetControsInfoWindowData()
    {
        return this.controlsData.ConvertToInfoWindowData();
    }
}
