/*
 * Destroys an object that was registered on the cutscene controller under registeredObjectName,
 * such as one spawned earlier by a Generate action.
 */
using UnityEngine;

public class DestroyRegisteredObjectCutsceneActionComponent : ICutsceneActionComponent
{
    public string registeredObjectName;

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        object objectToDestory = controller.GetObject(registeredObjectName);
        // Objects implementing IDestroyable use their own Destroy, a plain GameObject falls back
        // to ObjectUtils.Destroy, and any other value, including null, is left alone.
        IDestroyable destroyableObject = objectToDestory as IDestroyable;

        if(destroyableObject != null)
        {
            destroyableObject.Destroy();
        }
        else
        {
            GameObject destroyableGameObject = objectToDestory as GameObject;

            if (destroyableGameObject != null)
            {
                ObjectUtils.Destroy(destroyableGameObject);

                return;
            }
        }
    }
}
