/*
 * Shows an info window built from infoWindowData, and can hold the cutscene paused until that
 * window is closed. Closed is passed as the window's callback and unpauses only if OnDoAction
 * stored the controller, so with pauseUntilClicked off it does nothing. With closeOnEnd set,
 * cleanup closes the window even if the player never did.
 */
using UnityEngine;

public class DisplayInfoWindowCutsceneActionComponent : ICutsceneActionComponent
{
    public InfoWindowDataObject infoWindowData;

    public bool pauseUntilClicked = true;

    public bool closeOnEnd = true;

    private ICutsceneController Controller
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        GameRoot.Instance.InfoWindowManager.Show(infoWindowData.ConvertToInfoWindowData(), Closed);

        if(pauseUntilClicked)
        {
            this.Controller = controller;
            this.Controller.IsPaused = true;
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        if(closeOnEnd)
        {
            GameRoot.Instance.InfoWindowManager.Close();
        }
    }

    private void Closed()
    {
        if(Controller != null)
        {
            Controller.IsPaused = false;
        }
    }
}
