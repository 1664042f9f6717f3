/*
 * Cutscene action base that looks up registeredGameObjectName in the controller registry and keeps
 * the result in RegisteredGameObject for subclasses.
 */
using System;
using UnityEngine;

public class IGameObjectCutsceneActionComponent : ICutsceneActionComponent {

    // INTERFACE -----------------------------------------------------------
    
    public String registeredGameObjectName;
    
    // PROPERTIES ----------------------------------------------------------
    
    protected GameObject RegisteredGameObject
    {
        get;
        set;
    }
    
    // OVERRIDE ------------------------------------------------------------
    
    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        // An unknown name throws inside GetObject, and a non-GameObject entry becomes null through
        // as and is reported here, so subclasses get a non-null object.
        RegisteredGameObject = controller.GetObject(registeredGameObjectName) as GameObject;
        if(RegisteredGameObject == null)
            throw new GameException("Registered object with name: "+registeredGameObjectName+" is not of type GameObject");
    }

}
