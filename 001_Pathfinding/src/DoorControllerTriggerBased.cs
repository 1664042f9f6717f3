/*
 * Opens and closes a door by driving Unity animation states from the trigger-stay events its door
 * area reports. The owner must call FixedUpdate every physics step. That call turns the counted
 * events into the IsObjectInsideDoorArea flag; a change of that flag runs UpdateDoorState, which
 * in Automatic mode sets CurrentDoorState, and that change reaches OpenDoor or CloseDoor. With one
 * clip, the door plays the clip forward to open and backward to close. With separate open and
 * close clips, FixedUpdate swaps between them once the running clip has reached its end.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DoorControllerTriggerBased
{
    public enum DoorControllerState
    {
        Automatic = 0,
        Manual = 1
    };

    public enum DoorState
    {
        Close = 0,
        Open = 1
    }

    /// <summary>
    /// Chosen by the constructor and decides how every helper below reads the animation.
    /// </summary>
    private bool isSingleAnimation;
    private ValueObject<bool> isObjectInsideDoorArea;
    /// <summary>
    /// Counts stay events since the previous FixedUpdate; it is converted to the presence flag
    /// there and reset.
    /// </summary>
    private int doorTriggerStayObjectsCount;

    public IValueObject<DoorControllerState> ControllerType { get; protected set; }

    private GameObject DoorArea { get; set; }

    private Animation Animation { get; set; }

    private AnimationStateExtended DoorOpen { get; set; }

    private AnimationStateExtended DoorClose { get; set; }

    public IValueObject<bool> IsObjectInsideDoorArea
    {
        get
        {
            return isObjectInsideDoorArea;
        }
    }

    private bool IsDoorFullyOpened
    {
        get
        {
            // Uses >= rather than == so a clip held at or past its end still counts as fully open.
            return DoorOpen.NormalizedTime >= 1f;
        }
    }

    private bool IsDoorFullyClosed
    {
        get
        {
            // With one clip, closed means rewound to 0 or below. With two clips, closed means the
            // close clip reached its end.
            return isSingleAnimation ? DoorOpen.NormalizedTime <= 0f : DoorClose.NormalizedTime >= 1f;
        }
    }

    private bool IsDoorOpening
    {
        get
        {
            // With one clip, the direction comes from the sign of the speed; with two clips, it
            // comes from which clip is enabled.
            return isSingleAnimation ? DoorOpen.Speed > 0f : DoorOpen.Enabled;
        }
    }

    private bool IsDoorClosing
    {
        get
        {
            return isSingleAnimation ? DoorOpen.Speed < 0f : DoorClose.Enabled;
        }
    }

    public IValueObject<DoorState> CurrentDoorState { get; protected set; }

    /// <summary>
    /// Single-clip setup: the door starts closed, with the clip enabled at time 0 and speed 0, so
    /// it stays still until OpenDoor gives it a speed.
    /// </summary>
    public DoorControllerTriggerBased(GameObject doorArea, Animation animation, AnimationState doorState)
    {
        isSingleAnimation = true;

        CurrentDoorState = new ValueObject<DoorState>(this, false);
        CurrentDoorState.ValueChanged += CurrentDoorState_ValueChanged;

        isObjectInsideDoorArea = new ValueObject<bool>(this, true);
        IsObjectInsideDoorArea.ValueChanged += IsObjectInsideDoorArea_ValueChanged;

        ControllerType = new ValueObject<DoorControllerState>(this, false);
        ControllerType.ValueChanged += ControllerState_ValueChanged;

        if (doorArea == null)
        {
            throw new ArgumentNullException("doorArea");
        }
        if (animation == null)
        {
            throw new ArgumentNullException("animation");
        }
        if (doorState == null)
        {
            throw new ArgumentNullException("AnimationState");
        }

        DoorArea = doorArea;
        // The component comes from ObjectUtils on the area's GameObject; its TriggerStay events
        // feed the counter.
        TriggerEventsComponent triggerEventsComponent = ObjectUtils.AddOrRetriveComponent<TriggerEventsComponent>(doorArea.gameObject);
        triggerEventsComponent.TriggerStay += DoorArea_TriggerStay;

        Animation = animation;

        DoorOpen = new AnimationStateExtended(doorState);
        DoorOpen.WrapMode = WrapMode.ClampForever;
        DoorOpen.Enabled = true;
        DoorOpen.Weight = 1f;
        DoorOpen.Speed = 0f;
        DoorOpen.NormalizedTime = 0f;
    }

    /// <summary>
    /// Runs the single-clip setup first, then switches to two clips. The close clip starts enabled
    /// at its end, which IsDoorFullyClosed reads as closed. The open clip is disabled with its
    /// speed restored to BaseSpeed, so it plays forward once FixedUpdate enables it.
    /// </summary>
    public DoorControllerTriggerBased(GameObject doorArea, Animation animation, AnimationState doorOpen,
        AnimationState doorClose)
        : this(doorArea, animation, doorOpen)
    {
        isSingleAnimation = false;
        if (doorClose == null)
        {
            throw new ArgumentNullException("AnimationState");
        }

        DoorClose = new AnimationStateExtended(doorClose);
        DoorClose.WrapMode = WrapMode.ClampForever;
        DoorClose.Enabled = true;
        DoorClose.Weight = 1f;
        DoorClose.NormalizedTime = 1f;

        DoorOpen.Enabled = false;
        DoorOpen.Speed = DoorOpen.BaseSpeed;
    }
   
    void DoorArea_TriggerStay(object sender, TriggerStayEventArgs args)
    {
        doorTriggerStayObjectsCount++;
    }

    private void IsObjectInsideDoorArea_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateDoorState();
    }

    private void ControllerState_ValueChanged(object sender, ValueChangedEventArgs<DoorControllerState> args)
    {
        UpdateDoorState();
    }

    void CurrentDoorState_ValueChanged(object sender, ValueChangedEventArgs<DoorState> args)
    {
        // Turns the new door state into an animation command. In two-clip mode both targets do
        // nothing, and FixedUpdate performs the swap.
        switch (args.Value)
        {
            case DoorState.Close:
                CloseDoor();
            break;
            case DoorState.Open:
                OpenDoor();
            break;
        }
    }

    private void UpdateDoorState()
    {
        // In Manual mode, area presence is ignored; nothing in this class changes CurrentDoorState
        // then.
        if (ControllerType.Value == DoorControllerState.Automatic)
        {
            CurrentDoorState.Value = IsObjectInsideDoorArea.Value ? DoorState.Open : DoorState.Close;
        }
    }

    public void FixedUpdate()
    {
        // A count above zero means at least one stay event arrived since the last call. Resetting
        // the count makes an area that stays empty for a whole step read false on the next call.
        isObjectInsideDoorArea.SetByPassReadOnly(doorTriggerStayObjectsCount > 0);
        doorTriggerStayObjectsCount = 0;//incredible setting because of FixedUpdate performance (update by frame would not work there)

        if (!isSingleAnimation)
        {
            // Swaps happen only at clip ends. A request to open while the close clip is still
            // running waits until DoorClose reaches normalized time 1; the open clip then restarts
            // from 0.
            if (CurrentDoorState.Value == DoorState.Open && IsDoorFullyClosed)
            {
                DoorClose.Enabled = false;
                DoorClose.Time = 0f;
                DoorOpen.Enabled = true;
                DoorOpen.NormalizedTime = 0f;
            }
            // The mirror case: the close clip starts from 0 only once the open clip has reached
            // its end.
            if (CurrentDoorState.Value == DoorState.Close && IsDoorFullyOpened)
            {
                DoorOpen.Enabled = false;
                DoorOpen.Time = 0f;
                DoorClose.Enabled = true;
                DoorClose.NormalizedTime = 0f;
            }
        }
    }

    private void CloseDoor()
    {
        if (isSingleAnimation)
        {
            // Clamps the start point into 0..1 before the speed flips. For example, a time of 1.4
            // becomes 1, so closing starts from the fully open end rather than first running back
            // from 1.4.
            DoorOpen.NormalizedTime = Mathf.Clamp01(DoorOpen.NormalizedTime);
            DoorOpen.Speed = -DoorOpen.BaseSpeed;
        }
    }

    private void OpenDoor()
    {
        if (isSingleAnimation)
        {
            // Same clamp as CloseDoor; a positive speed then opens the door from its current pose.
            DoorOpen.NormalizedTime = Mathf.Clamp01(DoorOpen.NormalizedTime);
            DoorOpen.Speed = DoorOpen.BaseSpeed;
        }
    }
}
