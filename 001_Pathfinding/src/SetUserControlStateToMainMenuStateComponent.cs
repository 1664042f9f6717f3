using UnityEngine;

/// <summary>
/// <para>Component setting the game user control state to main menu</para>
/// </summary>
public class SetUserControlStateToMainMenuStateComponent : MonoBehaviour
{
    #region MonoBehaviours

    private void Start()
    {
        // Runs in Start rather than Awake, after GameRoot setup.
        GameRoot.Instance.UserControlState = new MainMenuUserControlState();
    }

    #endregion
}
