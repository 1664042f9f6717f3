/*
 * Keeps an indicator at the assigned character's position. SetCharacter stores the character and
 * moves there at once, and Update follows it every frame. Once the character reports it is
 * destroyed, the indicator stays at the last position.
 */
using System;
using UnityEngine;


public class SelectedCharacterIndicatorAreaComponent : MonoBehaviour
{	
    public ICharacter Character
    {
        get;
        set;
    }
    
    
    private Transform Transform
    {
        get;
        set;
    }
    
    
    void Awake()
    {
        Transform = transform;
    }
    
    public void SetCharacter(ICharacter character)
    {
        if(character == null)
        {
            throw new System.NullReferenceException("character");
        }
        
        Character = character;
        UpdatePosition();
    }
    
    private void UpdatePosition()
    {
        if(!Character.IsDestroyed)
        {
            Transform.position = Character.Position;
        }
    }
    
    void Update ()
	{
        UpdatePosition();
	}
}
