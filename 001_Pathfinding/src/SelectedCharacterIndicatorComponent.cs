/*
 * Keeps one indicator object following whichever character is selected. On each selection change,
 * it moves its Destroyed subscription from the old character to the new one, finding the character
 * through an ICharacterComponent on the selected object. UpdateArea then creates the indicator on
 * demand and hands it the character, or destroys it when nothing is selected. The same refresh
 * runs when the selected character is destroyed.
 */
using System;
using UnityEngine;


public class SelectedCharacterIndicatorComponent : MonoBehaviour
{
    public GameObject selectedCharacterIndicatorAreaPrefab;
    /// <summary>
    /// This is set on application quit, so no refresh creates or destroys indicator objects while
    /// the application shuts down.
    /// </summary>
    private bool isQuitting = false;
    
    
    private GameObject SelectedCharacterIndicatorArea
    {
        get;
        set;
    }
    private ICharacter SelectedCharacter
    {
        get;
        set;
    }
    
    void Awake()
    {
        if(selectedCharacterIndicatorAreaPrefab == null)
        {
            throw new NullReferenceException("selectedCharacterIndicatorAreaPrefab");
        }
        
        Messenger.AddListener<ValueChangedMessage<GameObject>>(MessangerMessage.SelectedObjectChanged, SelectedObjectChanged);
    }
    
    private void SelectedObjectChanged(ValueChangedMessage<GameObject> message)
    {
        if(SelectedCharacter != null)
        {
            // Dropping the old subscription means that destroying a previously selected character
            // no longer refreshes the indicator for the current selection.
            SelectedCharacter.Destroyed -= SelectedCharacter_Destoroyed;
        }
        
        ICharacterComponent characterComponent = null;
        if(message.Value != null)
        {
            characterComponent = message.Value.GetComponent<ICharacterComponent>();
        }
        
        SelectedCharacter = characterComponent != null ? characterComponent.Character : null;
        
        if(SelectedCharacter != null)
        {
            SelectedCharacter.Destroyed += SelectedCharacter_Destoroyed;
        }
            
        UpdateArea();
    }
    
    private void SelectedCharacter_Destoroyed(object sender, EventArgs args)
    {
        UpdateArea();
    }
    
    private void UpdateArea()
    {
        if(isQuitting)
        {
            return;
        }
        
        if(SelectedCharacter == null)
        {
            if(SelectedCharacterIndicatorArea)
            {
                ObjectUtils.Destroy(SelectedCharacterIndicatorArea);
                SelectedCharacterIndicatorArea = null;
            }
        }
        else
        {
            if(SelectedCharacterIndicatorArea == null)
            {
                // The indicator is created once and reused while the selection moves between
                // characters.
                SelectedCharacterIndicatorArea = Instantiate(selectedCharacterIndicatorAreaPrefab) as GameObject;
            }
            SelectedCharacterIndicatorAreaComponent selectedCharacterIndicatorAreaComponent = SelectedCharacterIndicatorArea.GetSafeComponent<SelectedCharacterIndicatorAreaComponent>();
            selectedCharacterIndicatorAreaComponent.SetCharacter(SelectedCharacter);
        }
    }
    
    void OnApplicationQuit()
    {
        // Handle application quit.
        isQuitting = true;
        if(SelectedCharacterIndicatorArea != null)
        {
            // DestroyImmediate removes it at once rather than at the end of the frame.
            DestroyImmediate(SelectedCharacterIndicatorArea);
            SelectedCharacterIndicatorArea = null;
        }
    }
}
