/*
 * A spell button that runs the model action on click. While the button is hovered, it broadcasts
 * the technology's PSI cost on SetCurrentPSIUssage so the PSI display can preview usage.
 */
using UnityEngine;
using System;

public class SpellButtonControlComponent : BaseGUIModelBasedControlComponent {

	public SpellsGUIModels registeredSpellModel;
	public TechnologyName technologyName;

	protected override void OnAwake() {
		if( registeredSpellModel != SpellsGUIModels.undefined ) {
			this.registeredGUIModelName = registeredSpellModel.ToString();
		}
		
		base.OnAwake();
	}
	
	protected override void OnStart() {
        base.OnStart();
        ActionBinding = GUIModel.GetBinding<IActionBinding>();
        Control.OnIsHoveredChanged += Control_IsHoveredChanged;
	}

	private void OnMouseDown() {
		DoAction();
	}

	private void Control_IsHoveredChanged( object sender, OnIsHoveredChangedControlEventArgs args ) {
		// Leaving hover, a technology without prerequisites, or one with no PSI cost all broadcast
		// 0, which clears the preview.
		int newUssage = 0;
		if( args.IsHovered ) {
			
			TechnologyPrerequisites prerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites( technologyName );
			if( prerequisites != null ) {
				ICost[] costs = prerequisites.FindCosts();
				// Takes the first cost that is an IPSICost; other kinds of cost are ignored.
				IPSICost psiCost = Array.Find( costs,  ( ICost x ) => { return x as IPSICost != null; } ) as IPSICost;
				if( psiCost != null ) {
					newUssage = psiCost.PSIAmmountCost;
				}
			}
		}
	
		Messenger.Broadcast( MessangerMessage.SetCurrentPSIUssage, new SetValueMessage< int >( newUssage ) );
	}

}
