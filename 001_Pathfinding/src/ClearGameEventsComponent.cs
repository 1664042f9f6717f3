using UnityEngine;

/// <summary>
/// <para> Component clearing all ingame events</para>
/// </summary>
public class ClearGameEventsComponent : MonoBehaviour
{
    #region MonoBehaviours

    private void Start()
    {
        // Clears every pending game event when the scene starts.
        GameRoot.Instance.GameEventsManager.Clear();
    }

    #endregion
}
