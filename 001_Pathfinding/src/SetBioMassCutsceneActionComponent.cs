/*
 * Sets biomass to a target amount by applying the difference from the current amount through Add
 * or GetSubtracted.
 */
using UnityEngine;

public class SetBioMassCutsceneActionComponent : ICutsceneActionComponent 
{
	public float bioMassValue;
	public bool	valueAsRatio = false;
	
	
	#region implemented abstract members of ICutsceneActionComponent
	
	protected override void OnDoAction (ICutsceneController controller)
	{
		base.OnDoAction(controller);
		
		IBioMassStorageManager bioMassManager = GameRoot.Instance.ResourcesManager.BioMassStorageManager;
		
		int valueDelta = CalculateNewBioMassValue(bioMassManager) - bioMassManager.CurrentAmmount.Value;
		
		if (valueDelta > 0)
		{
			bioMassManager.Add(valueDelta);
		}
		else
		{
			// A delta of zero also lands here and passes 0.
			bioMassManager.GetSubtracted(-valueDelta);
		}
		
	}
	
	#endregion
	
	private int CalculateNewBioMassValue(IBioMassStorageManager bioMassManager)
	{
		// With valueAsRatio, 0.5 of a maximum of 300 gives 150. The cast truncates, so 0.255 of
		// 100 gives 25.
		int newBioMassValue = (int)(valueAsRatio ? bioMassManager.MaxAmmount.Value * bioMassValue : bioMassValue);
		return newBioMassValue;
	}
	
	
}
