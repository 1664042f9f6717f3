/*
 * Sets PSI to a target amount by applying the difference from the current amount through Add or
 * Sub.
 */
using UnityEngine;

public class SetPSICutsceneActionComponent : ICutsceneActionComponent 
{
	public float psiValue;
	public bool	valueAsRatio = false;
	
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction (controller);
		
		IPSIManager psiManager = GameRoot.Instance.ResourcesManager.PSIManager;
		
		int valueDelta = CalculateNewPSIValue(psiManager) - psiManager.CurrentAmmount.Value;
		
		if (valueDelta > 0)
		{
			psiManager.Add(valueDelta);
		}
		else
		{
			psiManager.Sub(-valueDelta);
		}
		
	}
	
	#endregion
	
	private int CalculateNewPSIValue(IPSIManager psiManager)
	{
		// For example, with valueAsRatio, a maximum of 200 and a psiValue of 0.4 give 80. From a
		// current 100 the delta is -20, so Sub(20) runs.
		int newPSIValue = (int)(valueAsRatio ? psiManager.MaxAmmount.Value * psiValue : psiValue);
		return newPSIValue;
	}
}
