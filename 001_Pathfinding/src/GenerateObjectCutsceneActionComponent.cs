/*
 * Instantiates a prefab at this action's position and rotation, and can register it under
 * nameToRegister so later actions can fetch it from the controller. It destroys the object on
 * cleanup unless dontDestroyOnCleanup is set.
 */
using System;
using UnityEngine;

public class GenerateObjectCutsceneActionComponent : ICutsceneActionComponent
{
    public string nameToRegister;

    public bool register;

    public GameObject prefab;

    public bool dontDestroyOnCleanup;

    private GameObject CreatedObject
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        if(prefab == null)
        {
            throw new NullReferenceException("prefab");
        }

        CreatedObject = Instantiate(prefab, this.transform.position, this.transform.rotation) as GameObject;

        if(register)
        {
            // An empty name is an error only when registration is requested; without registration
            // the object is spawned but cannot be looked up by name.
            if(string.IsNullOrEmpty(nameToRegister))
            {
                throw new GameException("nameToRegister cannot be null or empty when registering object");
            }

            controller.RegisterObject(nameToRegister, CreatedObject);
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        if(!dontDestroyOnCleanup)
        {
            ObjectUtils.Destroy(CreatedObject);
        }
    }
}
