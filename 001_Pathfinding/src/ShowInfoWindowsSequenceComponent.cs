using UnityEngine;

/// <summary>
/// Shows the configured info windows one after another. Each window's close callback calls
/// ShowNextInfo, which advances CurrentIndex and stops once it passes the last entry.
/// </summary>
public class ShowInfoWindowsSequenceComponent : MonoBehaviour
{
    public InfoWindowDataObject[] infoWindowDataSequence;

    public int CurrentIndex { get; set; }

    void Start()
    {
        // Starting at -1 makes the first ShowNextInfo show entry 0; an empty array shows nothing.
        CurrentIndex = -1;

        ShowNextInfo();
    }

    private void InfoWindow_Closed()
    {
        ShowNextInfo();
    }

    private void ShowNextInfo()
    {
        CurrentIndex++;
        if (CurrentIndex >= infoWindowDataSequence.Length)
        {
            return;
        }
        IInfoWindowData data = infoWindowDataSequence[CurrentIndex].ConvertToInfoWindowData();
        GameRoot.Instance.InfoWindowManager.Show(data, InfoWindow_Closed);
    }


}
