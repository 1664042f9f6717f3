/*
 * A progress state that runs for Time seconds once started. Start resets progress and sets
 * IsRunning. Each Update adds elapsed time and sets Progress to CurrentTime/Time, clamped to 0..1.
 * Reaching 1 stops and resets the run and raises Completed. Enabled follows OnIsEnabled, by
 * default not running, and is refreshed whenever IsRunning changes. A GUI action starts the run
 * unless IsStartManual is set.
 */
using System;
using UnityEngine;

public class TimeBasedProgressState : ProgressState
{
    private ValueObject<bool> isRunning;

    public event EventHandler Started;
    public event EventHandler Completed;

    public TimeBasedProgressState(float time)
    {
        // IsRunning is read-only to outside code; this class changes it through SetByPassReadOnly.
        this.isRunning = new ValueObject<bool>(this, true);
        this.isRunning.ValueChanged += new EventHandler<ValueChangedEventArgs<bool>>(IsRunning_ValueChanged);
        Time = time;
        base.Action += new EventHandler(OnAction);
        // float.MinValue marks the idle state, distinct from 0 at the start of a run.
        Progress = float.MinValue;
        UpdateEnabled();
    }

    public IValueObject<bool> IsRunning { get { return this.isRunning; } }

    public float Time { get; set; }

    public float CurrentTime { get; protected set; }

    /// <summary>
    /// Determines, whether is process queued - or started manually
    /// </summary>
    public bool IsStartManual { get; set; }

    #region Event Handlers

    private void IsRunning_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateEnabled();
    }

    #endregion

    protected void UpdateEnabled()
    {
        Enabled = OnIsEnabled();
    }

    protected virtual bool OnIsEnabled()
    {
        return !IsRunning.Value;
    }

    /// <summary>
    /// Start progress and change its state to running.
    /// </summary>
    public void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
        if (!this.isRunning.Value)
        {
            this.Progress = 0.0f;
            CurrentTime = 0.0f;
        }
        else
            throw new GameException("Already running!");

        this.isRunning.SetByPassReadOnly(true);
        if (this.Started != null)
            this.Started(this, EventArgs.Empty);
        Update(0.0f);
    }

    public void Update(float dTime)
    {
        OnUpdate(dTime);
    }

    protected virtual void OnUpdate(float dTime)
    {
        if (this.isRunning.Value == false)
            return;
        CurrentTime += dTime;
        // With Time 4, CurrentTime 3 gives 0.75; at 5 it is clamped to 1 and completes.
        float newProgress = Mathf.Clamp01(CurrentTime / Time);

        // Progress is published as 1 before dropping back to float.MinValue, so listeners see the
        // full bar.
        Progress = newProgress;
        if (newProgress >= 1.0f)
        {
            this.isRunning.SetByPassReadOnly(false);
            CurrentTime = 0.0f;
            newProgress = float.MinValue;
            Progress = newProgress;
        }

        // A run that was already stopped returned early, so Completed fires only on the update
        // that finished it.
        if (!this.isRunning.Value && this.Completed != null)
            this.Completed(this, EventArgs.Empty);
    }

    protected override BaseControlGUIModel OnCreateGUIModel()
    {
        BaseControlGUIModel model = base.OnCreateGUIModel();
        UpdateEnabled();
        return model;
    }

    /// <summary>
    /// Subscribed to the base Action event in the constructor.
    /// </summary>
    private void OnAction(object sender, EventArgs args)
    {
        if (!IsStartManual)
            Start();
    }
}
