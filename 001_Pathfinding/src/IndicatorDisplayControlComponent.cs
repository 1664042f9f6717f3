/*
 * Slides an indicator transform between a begin point and an end point. Its position follows a 0–1
 * fraction taken either from the model's progress binding or from a float value binding divided by
 * valueRange. The fraction is smoothed each frame, so the indicator eases toward its target.
 */
using UnityEngine;

public class IndicatorDisplayControlComponent : BaseGUIModelBasedControlComponent {

	public enum SourceType {

		ProgressBased,
		ValueBased

	}

	public SourceType sourceType;
	public Transform beginPoint;

	public Transform endPoint;

	public Transform indicator;
	
	/// <summary>
	/// Used only for ValueBased sources: a value of 50 with the default of 100 places the indicator
	/// halfway.
	/// </summary>
	public float valueRange = 100;

	private IProgressBinding ProgressBinding { get; set; }
	private IValueBinding<float> ValueBinding { get; set; }

	private float displayedProgress;
	private float displayedProgressVelocity;

	/// <summary>
	/// Dereferences GetGUIModel() here, before Start, so the model must already be registered when
	/// Awake runs.
	/// </summary>
	protected override void OnAwake() {

		if( beginPoint == null ) {
			throw new System.NullReferenceException( "beginPoint" );
		}
		
		if( endPoint == null ) {
			throw new System.NullReferenceException( "endPoint" );
		}
		
		if( indicator == null ) {
			throw new System.NullReferenceException( "indicator" );
		}
		
		base.OnAwake();
		
		this.ProgressBinding = GetGUIModel().GetBinding< IProgressBinding >();
        this.ValueBinding = GetGUIModel().GetBinding< IValueBinding < float > >();		
	
		if( sourceType == SourceType.ProgressBased && ProgressBinding == null ) {
			throw new System.NullReferenceException( "IProgressBinding" );
		}
		
		if( sourceType == SourceType.ValueBased && ValueBinding == null ) {
			throw new System.NullReferenceException( "ValueBinding" );
		}

		// Starts at the target, so the indicator does not ease in from the begin point.
		displayedProgress = CalculateDisplayedProgress();
	}	
	
	
    private void Update() {
		// Uses a one-second smooth time; the velocity field carries SmoothDamp's state between
		// frames.
		displayedProgress = Mathf.SmoothDamp( displayedProgress, CalculateDisplayedProgress(), ref displayedProgressVelocity, 1 );
		
		// Linear interpolation: a fraction of 0.25 places the indicator a quarter of the way from
		// begin to end.
		Vector3 indicatorPosition = beginPoint.position + ( endPoint.position - beginPoint.position ) * displayedProgress;
		indicator.position = indicatorPosition;
	}

    private float CalculateDisplayedProgress() {

        float newValue = 0;
        if (sourceType == SourceType.ProgressBased)
        {
            newValue = ProgressBinding.Progress;            
        }
        else
        {
            newValue = ValueBinding.Value / valueRange;
        }

        // Clamping keeps the indicator on the segment; a value of 150 over a range of 100 stops at
        // the end point.
        return Mathf.Clamp(newValue, 0, 1);

    }
}
