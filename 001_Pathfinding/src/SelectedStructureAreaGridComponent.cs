/*
 * Shows a structure's placement mask as a grid. SetStructure hands the mask to the required
 * ValidityMaskGridComponent on this object and moves it to the structure's cell. Awake must have
 * run first, so that this component is cached.
 */
using UnityEngine;


[RequireComponent(typeof(ValidityMaskGridComponent))]
public class SelectedStructureAreaGridComponent : MonoBehaviour
{
    public ValidityMaskGridComponent ValidityMaskGridComponent
    {
        get;
        set;
    }
    
    void Awake()
    {
        ValidityMaskGridComponent = ObjectUtils.SafeGetComponent<ValidityMaskGridComponent>(gameObject);
    }
    
    public void SetStructure(IStructure structure)
    {
        if(structure == null)
        {
            throw new System.NullReferenceException("structure");
        }
        
        ValidityMaskGridComponent.SetValidityMask(structure.PlacementMask);
        ValidityMaskGridComponent.SetPosition(structure.Cell);
    }
}
