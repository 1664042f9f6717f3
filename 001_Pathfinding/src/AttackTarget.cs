/*
 * Adapts two kinds of source to IAttackTarget. DelegatedAttackTarget forwards each member to one
 * of five delegates given at construction, all checked for null there. CharacterAttackTarget
 * derives everything from an ICharacter: its position is a Vector3Character built once, its
 * availability combines the character's own flags with its status AI's health, and damage is
 * routed to that status AI according to the kind of inflictor passed.
 */
using UnityEngine;
using System;

public class DelegatedAttackTarget : IAttackTarget
{
    /// <summary>
    /// Each delegate is checked just before it is stored, so the exception names the first null
    /// argument in parameter order.
    /// </summary>
    public DelegatedAttackTarget(Func<object> getObject, Func<bool> isAvailableDelegate,
        Func<IVector3> positionDelegate, Func<float> sizeDelegate, Action<object, int> sufferDamageDelegate)
    {
        if (getObject == null)
        {
            throw new ArgumentNullException("getObject");
        }
        this.GetObjectDelegate = getObject;
        if (isAvailableDelegate == null)
        {
            throw new ArgumentNullException("isAvailableDelegate");
        }
        this.IsAvailableDelegate = isAvailableDelegate;
        if (positionDelegate == null)
        {
            throw new ArgumentNullException("positionDelegate");
        }
        this.PositionDelegate = positionDelegate;
        if (sizeDelegate == null)
        {
            throw new ArgumentNullException("sizeDelegate");
        }
        this.SizeDelegate = sizeDelegate;
        if (sufferDamageDelegate == null)
        {
            throw new ArgumentNullException("sufferDamageDelegate");
        }
        this.SufferDamageDelegate = sufferDamageDelegate;
    }

    private Func<object> GetObjectDelegate { get; set; }
    private Func<bool> IsAvailableDelegate { get; set; }
    private Func<IVector3> PositionDelegate { get; set; }
    private Func<float> SizeDelegate { get; set; }
    private Action<object, int> SufferDamageDelegate { get; set; }

    /// <summary>
    /// Each read calls the delegate again and nothing is cached, so results can differ between
    /// reads.
    /// </summary>
    public object Object
    {
        get
        {
            return GetObjectDelegate();
        }
    }

    public bool IsAvailable
    {
        get
        {
            return IsAvailableDelegate();
        }
    }

    public IVector3 Position
    {
        get
        {
            return PositionDelegate();
        }
    }

    public float Size
    {
        get
        {
            return SizeDelegate();
        }
    }

    /// <summary>
    /// The delegate receives a null inflictor here and must accept it.
    /// </summary>
    public void SufferDamage(int damage)
    {
        SufferDamageDelegate(null, damage);
    }

    public void SufferDamage(object inflictor, int damage)
    {
        SufferDamageDelegate(inflictor, damage);
    }
}

public class CharacterAttackTarget : IAttackTarget
{
    public CharacterAttackTarget(ICharacter character)
    {
        if (character == null)
        {
            throw new ArgumentNullException("character");
        }
        Character = character;
        // Created once, so Position returns the same IVector3 instance on every read.
        this.CharacterBodyCenter = new Vector3Character(character, true);
    }

    public ICharacter Character { get; protected set; }

    public object Object { get { return this.Character; } }
    /// <summary>
    /// Null when the character's AgentAI does not implement IStatusAI.
    /// </summary>
    private IStatusAI StatusAI { get { return Character.AgentAI as IStatusAI; } }
    private IVector3 CharacterBodyCenter { get; set; }

    public bool IsAvailable
    {
        get
        {
            // Because of short-circuit order, Enabled and Position are not read once the character
            // reports it is destroyed.
            if (Character.IsDestroyed || !this.Character.Enabled || !this.Position.IsAvailable)
            {
                return false;
            }
            // Without a status AI, a live and enabled character with an available position counts
            // as available. With one, it must also not be dead.
            return (StatusAI != null) ? StatusAI.HealthStatus.IsDead == false : true;
        }
    }

    public IVector3 Position
    {
        get { return CharacterBodyCenter; }
    }

    public float Size
    {
        get { return this.Character.Size; }
    }

    public void SufferDamage(int damage)
    {
        SufferDamage(null, damage);
    }

    /// <summary>
    /// The inflictor's type picks the overload: an ICharacter first, then an IVector3, and
    /// otherwise damage alone, so a null inflictor goes to the plain overload. If the character has
    /// no IStatusAI, the damage is dropped.
    /// </summary>
    public void SufferDamage(object inflictor, int damage)
    {
        var statusAI = Character.AgentAI as IStatusAI;
        if (statusAI != null)
        {
            var attacker = inflictor as ICharacter;
            if (attacker != null)
            {
                statusAI.SufferDamage(attacker, damage);
            }
            else
            {
                var distance = inflictor as IVector3;
                if (distance != null)
                {
                    statusAI.SufferDamage(distance, damage);
                }
                else 
                {
                    statusAI.SufferDamage(damage);
                }
            }
        }
    }
}
