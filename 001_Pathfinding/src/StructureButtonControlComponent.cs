/*
 * A structure button that runs the model action on mouse down. A structure enum value other than
 * undefined replaces the model name before the base Awake lookup.
 */
using UnityEngine;

public class StructureButtonControlComponent : BaseGUIModelBasedControlComponent {

	public StructuresGUIModels registeredStructureModel;
	
    protected override void OnAwake()
    {
		if( registeredStructureModel != StructuresGUIModels.undefined ) {
			this.registeredGUIModelName = registeredStructureModel.ToString();
		}

        base.OnAwake();
    }

	private void OnMouseDown() {
		DoAction();
	}
	
}
