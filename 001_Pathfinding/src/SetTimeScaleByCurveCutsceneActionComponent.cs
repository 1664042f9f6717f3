/*
 * Drives Time.timeScale along a curve over real time. The current settings are saved when the
 * action runs, and each update advances an unscaled clock and applies the curve. Cleanup restores
 * the saved values when preserveTimeScale is on.
 */
using UnityEngine;

public class SetTimeScaleByCurveCutsceneActionComponent : ICutsceneActionComponent 
{
	public AnimationCurve	timeScale		= AnimationCurve.Linear(0, 1, 1, .5f);
	public bool				preserveTimeScale = true;
	
	private float	PreservedTimeScale{get;set;}
	private float	PreservedFixedDeltaTime {get;set;}
	
	
	private bool	TimeScallingCompleted {get;set;}
	private float	CurrentTime {get;set;}
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		PreservedTimeScale = Time.timeScale;
		PreservedFixedDeltaTime = Time.fixedDeltaTime;
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate ();
		
		if (Initialized && !TimeScallingCompleted)
		{
			// Unscaled time keeps the clock running even while the curve slows the game. With the
			// default curve, 0.5 s gives a scale of 0.75, and the curve ends after 1 s.
			CurrentTime += Time.unscaledDeltaTime;
			
			float currentTimeScale = timeScale.Evaluate(CurrentTime);
			
			Time.timeScale = currentTimeScale;
			
			if (currentTimeScale < 1)
			{
				// The fixed step shrinks with the scale, so physics keeps the same number of steps
				// per scaled second.
				Time.fixedDeltaTime = GameRoot.Instance.Config.DefaultFixedDeltaTime * currentTimeScale;
			}
			else
			{
				Time.fixedDeltaTime = GameRoot.Instance.Config.DefaultFixedDeltaTime;
			}

			
			// After the last key, updates stop and the final scale stays in place until cleanup.
			if (CurrentTime >= this.timeScale.keys.Last().time)
			{
				TimeScallingCompleted = true;
			}
		}
	}
	
	protected override void OnCleanUp ()
	{
		base.OnCleanUp ();
		
		if(this.preserveTimeScale)
		{
			Time.timeScale = PreservedTimeScale;
			Time.fixedDeltaTime = PreservedFixedDeltaTime;
		}
	}
	
	#endregion
	
}
