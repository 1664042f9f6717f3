/*
 * Cutscene action base that looks up registeredCharacterName in the controller's registry and
 * keeps the result in the Character property for subclasses.
 */
using System;

public class ICharacterCutsceneActionComponent : ICutsceneActionComponent
{
    // INTERFACE -----------------------------------------------------------
    
    public String registeredCharacterName;
    
    // PROPERTIES ----------------------------------------------------------
    
    protected ICharacter Character
    {
        get;
        set;
    }
    
    // OVERRIDE ------------------------------------------------------------

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        // GetObject throws for an unknown name, while a registered object of another type turns
        // into null through as and is reported here.
        Character = controller.GetObject(registeredCharacterName) as ICharacter;
        if(Character == null)
            throw new GameException("Registered object with name: " + registeredCharacterName + " is not of type ICharacter");
    }
    
}
