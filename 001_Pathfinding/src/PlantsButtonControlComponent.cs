/*
 * A button that runs the base action on mouse down and can take its model name from a seed enum
 * value.
 */
using UnityEngine;

public class PlantsButtonControlComponent : BaseGUIModelBasedControlComponent {

	public SeedsGUIModels registeredSeedModel;

	protected override void OnAwake() {
		// The name is set before base.OnAwake, so the lookup uses the enum's name.
		if( registeredSeedModel != SeedsGUIModels.undefined ) {
			this.registeredGUIModelName = registeredSeedModel.ToString();
		}
		
		base.OnAwake();
	}
	
	private void OnMouseDown() {
		DoAction();
	}
	
}
