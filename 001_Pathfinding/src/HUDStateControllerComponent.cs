/*
 * Shows and hides HUD controls according to the HUD state. Awake subscribes to SetHUDState
 * messages and then broadcasts Normal, so the normal control set applies at startup. Each later
 * message runs the matching state's Apply and records the state. Apply only touches the controls
 * listed for that state. Any other control keeps the visibility it had from earlier states.
 */
using System;
using UnityEngine;

public class HUDStateControllerComponent : MonoBehaviour
{
    /// <summary>
    /// Serializable so each state's two control arrays can be filled in the Inspector; a null array
    /// is skipped.
    /// </summary>
    [Serializable]
    public class HUDStateControls 
    {
        public ControlComponent[] visibleControls;
        public ControlComponent[] hiddenControls;

        /// <summary>
        /// The visible list is applied before the hidden list, so a control listed in both arrays
        /// ends up hidden.
        /// </summary>
        public void Apply()
        {
             if(visibleControls != null)
             {
                 foreach(IControl visibleControl in visibleControls)
                 {
                     visibleControl.Visible = true;
                 }
             }
             if(hiddenControls != null)
             {
                 foreach(IControl hiddenControl in hiddenControls)
                 {
                     hiddenControl.Visible = false;
                 }
             }
        }
    }

    public HUDStateControls normalState;
    public HUDStateControls inGameMenuState;
    public HUDStateControls cinematicState;
    public HUDStateControls hiddenState;
    public HUDStateControls pausedState;

    private HUDState CurrentHUDState { get; set; }

    private void Awake()
    {
        // The listener is added before the broadcast so that this component receives its own
        // initial Normal state.
        Messenger.AddListener<SetStateMessage<HUDState>>(MessangerMessage.SetHUDState, HUDStateChanged);
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Normal));
    }

    private void HUDStateChanged(SetStateMessage<HUDState> message)
    {
        // A state value with no case changes no visibility, but CurrentHUDState is still updated
        // below.
        switch(message.State)
        {
            case HUDState.Normal:
                SetHUDNormalState();
                break;
            case HUDState.InGameMenu:
                SetHUDInGameMenuState();
                break;
            case HUDState.Cinematic:
                SetHUDCinematicState();
                break;
            case HUDState.Hidden:
                SetHUDHiddenState();
                break;
            case HUDState.Paused:
                SetHUDPausedState();
                break;
        
        }
        CurrentHUDState = message.State;
    }

    private void SetHUDNormalState()
    {
        // When this state has no control set assigned, visibility is left unchanged; the other
        // four setters behave the same way.
        if(normalState != null)
        {
            normalState.Apply();
        }
    }

    private void SetHUDInGameMenuState()
    {
        if(inGameMenuState != null)
        {
            inGameMenuState.Apply();
        }
    }

    private void SetHUDCinematicState()
    {
        if(cinematicState != null)
        {
            cinematicState.Apply();
        }
    }

    private void SetHUDHiddenState()
    {
        if(hiddenState != null)
        {
            hiddenState.Apply();
        }
    }

    private void SetHUDPausedState()
    {
        if(pausedState != null)
        {
            pausedState.Apply();
        }
    }
}
