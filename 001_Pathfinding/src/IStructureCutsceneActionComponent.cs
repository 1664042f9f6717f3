/*
 * Generic cutscene action base that looks up registeredStructure in the controller registry as a
 * T, a class implementing IStructure, and keeps it in RegisteredStructure.
 */
using UnityEngine;
using System;

public class IStructureCutsceneActionComponent<T> : ICutsceneActionComponent where T:class, IStructure 
{

    // INTERFACE -----------------------------------------------------------
    
    public String registeredStructure;

    // PROPERTIES ----------------------------------------------------------

    protected T RegisteredStructure
    {
        get;
        set;
    }

    // OVERRIDE ------------------------------------------------------------

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        // The class constraint is what allows as here; a wrong type yields null, and the error
        // names the expected T.
        RegisteredStructure = controller.GetObject(registeredStructure) as T;
        if(RegisteredStructure == null)
            throw new GameException("Registered object with name: "+registeredStructure+" is not of type " + typeof(T));
    }
}
