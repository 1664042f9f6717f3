using UnityEngine;

/// <summary>
/// Вспомогательный класс, чтобы по GameObject'у можно было судить об принадлежности к месседжеру
/// </summary>
public sealed class MessengerHelper : MonoBehaviour
{
    #region Mono
    void Awake()
    {
    }

    /// <summary>
    /// Unity calls this when the component is disabled or destroyed, so the messenger is cleaned up
    /// whenever this object goes away.
    /// </summary>
    public void OnDisable()
    {
        Messenger.Cleanup();
    }
    #endregion Mono
}
