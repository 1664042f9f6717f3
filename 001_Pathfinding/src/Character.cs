/*
 * Ties a character's AI agent, animal model and scene root into one destroyable unit whose
 * selectability follows its enabled and destroyed state. The AgentAI and CharacterModel setters
 * move a Destroyed subscription from the old object to the new one, so destroying either part
 * destroys the character, and destroying the character destroys both parts. Update and FixedUpdate
 * do nothing while disabled; otherwise they drive the AI, with FixedUpdate first recording whether
 * the current grid cell is walkable. Callers can also attach keyed data, held in a dictionary
 * created on first add.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class Character : Destroyable, ICharacter
{
    public Character()
    {
        Group = new CharactersGroupSocket(this);
        // Starts true; every later write goes through SetByPassReadOnly from UpdateIsSelectable.
        isSelectable = new ValueObject<bool>(this, true);
        isSelectable.SetByPassReadOnly(true);

        // Recomputes selectability once destroyed, which turns IsSelectable false.
        Destroyed += Character_Destroyed;
    }

    private ValueObject<bool> isSelectable;
    private IAgentAI agentAI;
    private AnimalModelComponent characterModel;
    private bool enabled = true;

    public bool Enabled
    {
        get { return enabled; }
        set
        {
            // Assigning the same value is ignored, so OnEnabledChanged runs only on a real change.
            if (enabled == value)
                return;

            enabled = value;
            OnEnabledChanged();
        }
    }

    public IValueObject<bool> IsSelectable
    {
        get { return isSelectable; }
    }

    public CharacterType CharacterType
    {
        get { return characterModel.characterType; }
    }

    public IAgentAI AgentAI
    {
        get { return agentAI; }
        set
        {
            if (agentAI == value)
                return;

            // Unhooks the old AI first so its later destruction no longer destroys this character.
            if (agentAI != null)
                agentAI.Destroyed -= AgentAI_Destroyed;

            agentAI = value;

            if (agentAI != null)
                agentAI.Destroyed += AgentAI_Destroyed;
        }
    }

    public CharactersGroupSocket Group
    {
        get;
        protected set;
    }

    public AnimalModelComponent CharacterModel
    {
        get { return characterModel; }
        set
        {
            if (characterModel == value)
                return;

            if (characterModel != null)
                characterModel.Destroyed -= CharacterModel_Destroyed;

            characterModel = value;

            if (characterModel != null)
                characterModel.Destroyed += CharacterModel_Destroyed;
        }
    }

    public Seeker Seeker
    {
        get;
        set;
    }

    public LayerMask CharactersLayer
    {
        get;
        set;
    }

    public bool IsPositionValid
    {
        get;
        set;
    }

    public float Size
    {
        get { return CharacterModel.Size; }
    }

    public GameObject AgentRoot
    {
        get;
        set;
    }

    public Vector3 Position
    {
        get
        {
            return AgentRoot.transform.position;
        }
        set
        {
            AgentRoot.transform.position = value;
        }
    }

    public Quaternion Orientation
    {
        get { return AgentRoot.transform.rotation; }
    }

    public Vector3 BodyCenter
    {
        get { return characterModel.characterCollider.bounds.center; }
    }

    public Vector3 Forward
    {
        get
        {
            return AgentRoot.transform.forward;
        }
    }

    private Dictionary<object, object> AssociatedData
    {
        get;
        set;
    }

    public void Update(float dTime)
    {
        if (!Enabled)
            return;

        // AgentAI is not null-checked, so it must be assigned before the first enabled Update.
        AgentAI.Update(dTime);

        UpdateIsSelectable();
    }

    public void FixedUpdate(float dTime)
    {
        if (!Enabled)
            return;

        // Set before the AI's fixed step runs, from the walkability of the grid cell under
        // Position for the model's pathfinding tags.
        IsPositionValid = GetCurrentCellValidity();

        AgentAI.FixedUpdate(dTime);
    }

    public void AgentAI_Destroyed(object sender, EventArgs args)
    {
        Destroy();
    }

    public void CharacterModel_Destroyed(object sender, EventArgs args)
    {
        Destroy();
    }

    private void Character_Destroyed(object sender, EventArgs args)
    {
        UpdateIsSelectable();
    }

    protected override void OnDestroy()
    {
        // Destroys both parts, whose own Destroyed events lead back to Destroy on this character.
        if (AgentAI != null)
            AgentAI.Destroy();

        if (CharacterModel != null)
            CharacterModel.Destroy();

        base.OnDestroy();
    }

    private void OnEnabledChanged()
    {
        UpdateIsSelectable();

        if (IsDestroyed)
            return;

        // Skipped once destroyed; otherwise the model's ModelEnabled value is set to match
        // Enabled.
        CharacterModel.ModelEnabled.Value = Enabled;
    }

    private bool GetCurrentCellValidity()
    {
        return GameRoot.Instance.GridSystem.IsWalkable(Position, CharacterModel.PathfindingTags);
    }

    private void UpdateIsSelectable()
    {
        // Selectable only while not destroyed, enabled and with a model that is not dead; reads
        // CharacterModel, so a model must be assigned.
        isSelectable.SetByPassReadOnly(!(IsDestroyed) && Enabled && !(CharacterModel.IsDead));
    }

    public bool TryGetAssociatedData(object key, out object data)
    {
        if (AssociatedData != null)
            return AssociatedData.TryGetValue(key, out data);

        data = null;
        return false;
    }

    public bool TryGetAssociatedData<T>(object key, out T data)
    {
        object objData;

        // On a failed lookup objData is null, so the type test below also fails and false is
        // returned with data at its default; a stored null value gives false as well.
        if (!TryGetAssociatedData(key, out objData))
        {
            data = default(T);
        }

        if (objData is T)
        {
            data = (T)objData;
            return true;
        }

        data = default(T);
        return false;

    }

    public void AddAssociatedData(object key, object data)
    {
        if (AssociatedData == null)
            AssociatedData = new Dictionary<object, object>();

        // Dictionary.Add throws on a key that is already present; remove it first to replace the
        // value.
        AssociatedData.Add(key, data);
    }

    public bool RemoveAssociatedData(object key)
    {
        if (AssociatedData == null)
            return false;

        return AssociatedData.Remove(key);
    }

}
