/*
 * Grants extra biomass storage while the action is active and takes the same amount back on
 * cleanup. StorageAdded records that the grant happened, so removal runs at most once per grant,
 * and not at all if OnDoAction never ran.
 */
using UnityEngine;

public class AddTemporaryBiomassStorageCutsceneActionComponent : ICutsceneActionComponent
{
    /// <summary>
    /// How much storage space should be added
    /// </summary>
    public int storageToAdd = 1073741823;

    private bool StorageAdded
    {
        get;
        set;
    }

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        GameRoot.Instance.ResourcesManager.BioMassStorageManager.AddStorageSpace(storageToAdd);

        StorageAdded = true;
    }


    protected override void OnCleanUp()
    {
        base.OnCleanUp();

        PerformCleanupOperations();
    }

    private void PerformCleanupOperations()
    {
        if(StorageAdded)
        {
            GameRoot.Instance.ResourcesManager.BioMassStorageManager.RemoveStorageSpace(storageToAdd);

            StorageAdded = false;
        }
    }

}
