/*
 * Shows a placement-area grid for whichever structure is selected. Each selection change moves the
 * Destroyed subscription to the structure of a StructureComponent on the selected object, if there
 * is one. UpdateArea then creates the grid on demand and gives it the structure, or destroys it
 * when nothing is selected. The structure's destruction triggers the same refresh.
 */
using System;
using UnityEngine;


public class SelectedStructureIndicatorComponent : MonoBehaviour
{
    public GameObject selectedStructureAreaGridPrefab;
    
    /// <summary>
    /// Once the application is quitting, UpdateArea does nothing, so no grid is spawned or
    /// destroyed during shutdown.
    /// </summary>
    private bool isQuitting = false;
    
    private GameObject SelectedStructureAreaGrid
    {
        get;
        set;
    }
    private IStructure SelectedStructure
    {
        get;
        set;
    }
    
    void Awake()
    {
        if(selectedStructureAreaGridPrefab == null)
        {
            throw new NullReferenceException("selectedStructureAreaGridPrefab");
        }
        
        Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObjectChanged);
    }
    
    private void SelectedObjectChanged(ValueChangedMessage<GameObject> message)
    {
        if(SelectedStructure != null)
        {
            // Dropping the old subscription means that destroying a previously selected structure
            // no longer refreshes the current grid.
            SelectedStructure.Destroyed -= SelectedStructure_Destoroyed;
        }
        
        StructureComponent structureComponent = null;
        if(message.Value != null)
        {
            structureComponent = message.Value.GetComponent<StructureComponent>();
        }
        
        SelectedStructure = structureComponent != null ? structureComponent.Structure : null;
        
        if(SelectedStructure != null)
        {
            SelectedStructure.Destroyed += SelectedStructure_Destoroyed;
        }
            
        UpdateArea();
    }
    
    private void SelectedStructure_Destoroyed(object sender, EventArgs args)
    {
        UpdateArea();
    }
    
    private void UpdateArea()
    {
        if(isQuitting)
        {
            return;
        }
        
        if(SelectedStructure == null)
        {
            // This uses Unity's object truth test, which is also false for a grid object the
            // engine has already destroyed.
            if(SelectedStructureAreaGrid)
            {
                ObjectUtils.Destroy(SelectedStructureAreaGrid);
                SelectedStructureAreaGrid = null;
            }
        }
        else
        {
            if(SelectedStructureAreaGrid == null)
            {
                // The grid is created once, then reused when the selection moves between
                // structures.
                SelectedStructureAreaGrid = Instantiate(selectedStructureAreaGridPrefab) as GameObject;
            }
            SelectedStructureAreaGridComponent selectedStructureAreaGridComponent = SelectedStructureAreaGrid.GetSafeComponent<SelectedStructureAreaGridComponent>();
            selectedStructureAreaGridComponent.SetStructure(SelectedStructure);
        }
    }
    
    void OnApplicationQuit()
    {
        // Handle application quit.
        isQuitting = true;
        if(SelectedStructureAreaGrid != null)
        {
            DestroyImmediate(SelectedStructureAreaGrid);
            SelectedStructureAreaGrid = null;
        }
    }
}
