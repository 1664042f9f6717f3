/*
 * At Start, sets the visible binding of the GUI model supplied by a provider component on this
 * object to the inspector value. It fails when that binding is not a VisibleBinding.
 */
using UnityEngine;


public class SetGUIModelVisibilityComponent : MonoBehaviour
{
    public bool visible = false;
    
    void Start ()
    {
        IGUIModelProviderComponent modelProvider = ObjectUtils.SafeGetComponent<IGUIModelProviderComponent>(gameObject);
        VisibleBinding visibleBinding = modelProvider.GetGUIModel().GetBinding<IVisibleBinding>() as VisibleBinding;
        if(visibleBinding == null)
        {
            throw new MissingBindingException(typeof(VisibleBinding));
        }
        visibleBinding.Visible = visible;
	}
}
