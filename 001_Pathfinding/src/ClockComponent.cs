/*
 * Counts time up or down toward a target built from hours, minutes and seconds, shows it on a GUI
 * text binding, and toggles two objects when counting ends. Start computes the target and records
 * the start time. Update derives whole elapsed seconds from Time.time, clamps the displayed value
 * and splits it into parts for timeFormat. OnEnable and OnDisable shift or reset the start time
 * according to clockType.
 */
using UnityEngine;

public class ClockComponent : MonoBehaviour {
    public GameGUIModels timeReceiverGUIModel;
    public bool showOnGUI;
    public ClockType clockType;
    public bool hideClockWhenDisabled;
    public CountType countingType;
    public int hours;
    public int minutes;
    public bool convertHoursToMinutes;
    public bool convertMinutesToSeconds;
    public GameObject activateOnCountEnd;
    public GameObject deactivateOnCountEnd;
    /// <summary>
    /// Placeholder {0} is seconds, {1} is minutes and {2} is hours, matching the argument order
    /// given to string.Format.
    /// </summary>
    public string timeFormat = "{2}:{1}:{0}";
    public int seconds = 10;

    public int CumulativeTargetSeconds { get; protected set; }
    public bool CountingEnded { get; protected set; }
    private float StartTime { get; set; }
    private bool IsPaused { get; set; }
    private float PausedTime { get; set; }
    private int PreviousTimeToDisplay { get; set; }
    private TextBinding ClockTextBinding { get; set; }

    public enum ClockType { Normal, ResetTimeOnEnabled, PauseTimeOnDisabled }
    public enum CountType { CountDown, CountUp }

    void Start()
    {
        // Example: hours 1, minutes 2 and seconds 10 give 10 + 120 + 3600 = 3730 seconds.
        CumulativeTargetSeconds = seconds + (minutes * 60) + (hours * 60 * 60);
        if (showOnGUI)
        {
            GUIModel timeReceiver = GameRoot.Instance.GUIModelsManager.GetModel(timeReceiverGUIModel.ToString());
            ClockTextBinding = timeReceiver.SafeGetBinding<TextBinding>();
        }
        StartTime = Time.time;
    }

    void OnEnable () 
	{
	    // Adding the time spent disabled moves the start forward so that the paused span is not
	    // counted. Only PauseTimeOnDisabled does this.
	    if (IsPaused && clockType == ClockType.PauseTimeOnDisabled)
	    {
	        StartTime += (Time.time - PausedTime);
	    }
	    IsPaused = false;
	    if (clockType == ClockType.ResetTimeOnEnabled)
	    {
	        StartTime = Time.time;
	    }
	}

    void OnDisable()
    {
        PausedTime = Time.time;
        IsPaused = true;
        if (hideClockWhenDisabled && showOnGUI)
        {
            ClockTextBinding.Text = string.Empty;
        }
    }
	
	void Update()
	{
        if (CountingEnded) return;

	    var timePassed = Time.time - StartTime; // float
	    // The elapsed time is truncated to whole seconds. Example: counting down from 3730 after
	    // 12.8 seconds gives 3730 - 12 = 3718.
	    var timeToDisplay = countingType == CountType.CountUp ? (int) timePassed : CumulativeTargetSeconds - (int) timePassed;
        // The text is rebuilt only when the whole-second value changes.
        if (PreviousTimeToDisplay == timeToDisplay) return;
        PreviousTimeToDisplay = timeToDisplay;
        // A countdown that passes zero clamps to zero, and a count-up that passes the target
        // clamps to the target. Either case sets CountingEnded, and Update returns at its first
        // line from then on.
        if (timeToDisplay < 0)
        {
            timeToDisplay = 0;
            CountingEnded = true;
        }
	    if (timeToDisplay > CumulativeTargetSeconds)
	    {
	        timeToDisplay = CumulativeTargetSeconds;
	        CountingEnded = true;
	    }

	    if (CountingEnded)
	    {
	        if (activateOnCountEnd != null)
	        {
	            activateOnCountEnd.SetActive(true);
	        }
	        if (deactivateOnCountEnd != null)
	        {
	            deactivateOnCountEnd.SetActive(false);
	        }
	    }

	    // Example: 3730 splits into 1 hour, 2 minutes and 10 seconds. With convertHoursToMinutes
	    // the minutes become 62, and with convertMinutesToSeconds as well the seconds become 3730.
	    int tempHours = timeToDisplay / 3600;
	    int tempMinutes = (timeToDisplay % 3600) / 60;
	    int tempSeconds = (timeToDisplay % 60);

	    if (convertHoursToMinutes)
	    {
	        tempMinutes += (tempHours*60);
	    }

	    if (convertMinutesToSeconds)
	    {
	        tempSeconds += tempMinutes*60;
	    }

	    if (showOnGUI)
	    {
	        ClockTextBinding.Text = string.Format(timeFormat, tempSeconds, tempMinutes, tempHours);
	    }
	}

    /// <summary>
    /// Formats the configured target fields, not the time currently left.
    /// </summary>
    public string GetFormatedTimeLeft()
    {
        return string.Format(timeFormat, seconds, minutes, hours);
    }
}
