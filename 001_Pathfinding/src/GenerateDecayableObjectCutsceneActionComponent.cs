/*
 * Instantiates a decayable collectible at this action's position and rotation and sets whether it
 * starts decaying. It can register the object on the cutscene controller, and destroys it on
 * cleanup unless dontDestroyOnCleanup is set. The prefab must carry a CollectibleObjectComponent
 * whose CollectibleObject implements IDecayable.
 */
using System;
using UnityEngine;

public class GenerateDecayableObjectCutsceneActionComponent : ICutsceneActionComponent
{
    public string nameToRegister;

    public bool register;

    public GameObject decayablePrefab;

    public bool activateDecay;

    public bool dontDestroyOnCleanup;

    private GameObject CreatedObject
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        if (decayablePrefab == null)
        {
            throw new NullReferenceException("prefab");
        }

        CreatedObject = Instantiate(decayablePrefab, this.transform.position, this.transform.rotation) as GameObject;

        CollectibleObjectComponent collectibleObjectComponent = ObjectUtils.SafeGetComponent<CollectibleObjectComponent>(CreatedObject);

        // A collectible that does not implement IDecayable casts to null and is rejected with a
        // GameException.
        IDecayable decayableObject = collectibleObjectComponent.CollectibleObject as IDecayable;

        if(decayableObject == null)
        {
            throw new GameException("decayablePrefab is not a decayable");
        }

        decayableObject.IsDecaying = activateDecay;

        // Registering makes the object reachable by later actions through controller.GetObject
        // under the same name; an empty name throws only when register is set.
        if (register)
        {
            if (string.IsNullOrEmpty(nameToRegister))
            {
                throw new GameException("nameToRegister cannot be null or empty when registering object");
            }

            controller.RegisterObject(nameToRegister, CreatedObject);
        }
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        if (!dontDestroyOnCleanup)
        {
            ObjectUtils.Destroy(CreatedObject);
        }
    }
}
