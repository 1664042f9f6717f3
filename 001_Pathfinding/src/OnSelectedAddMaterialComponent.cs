/*
 * Highlights renderers by adding an extra shared material while one of the observed objects is the
 * selected one, and removing it otherwise. Start fills the defaults, subscribes to selection
 * changes and forces the hidden state. Every selection-change message then re-evaluates the state,
 * and the listener is removed on destroy.
 */
using UnityEngine;


public class OnSelectedAddMaterialComponent : MonoBehaviour
{
    public GameObject[] observedObjects;
    public Renderer[] targetRenderers;
    public Material onSelectedAdditionalMaterial;
    
    void Start ()
    {
        if(onSelectedAdditionalMaterial == null)
        {
            throw new System.NullReferenceException("onSelectedAdditionalMaterial");
        }
        
        // An empty list means the component watches its own game object and uses its own renderer.
        if(observedObjects.Length == 0)
        {
            observedObjects = new GameObject[] { gameObject };
        }
        
        if(targetRenderers.Length == 0)
        {
            targetRenderers = new Renderer[] { renderer };
        }
        
        Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);
        UpdateState(false);
    }

    private void SelectedObject_Changed(ValueChangedMessage<GameObject> message)
    {
        UpdateState(observedObjects.Contains<GameObject>(message.Value));
    }
    
    private void UpdateState(bool state)
    {
        if(state)
        {
            ShowSelectionIndication();
        }
        else
        {
            HideSelectionIndication();
        }
    }

    private void ShowSelectionIndication()
    {
        foreach(Renderer r in targetRenderers)
        {
            // The array is rebuilt and assigned back, because changing elements of the array
            // returned by sharedMaterials does not update the renderer.
            r.sharedMaterials = r.sharedMaterials.PushLast(onSelectedAdditionalMaterial);
        }
    }
    
    private void HideSelectionIndication()
    {
        foreach(Renderer r in targetRenderers)
        {
            r.sharedMaterials = r.sharedMaterials.RemoveAll(onSelectedAdditionalMaterial);
        }
    }
    
    void OnDestroy()
    {
        Messenger.RemoveListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObject_Changed);
    }
}
