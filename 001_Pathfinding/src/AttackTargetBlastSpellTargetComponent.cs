using System;
using UnityEngine;

/// <summary>
/// Apply general blast spell damage to the IAttackTargetComponents
/// component
/// </summary>
public class AttackTargetBlastSpellTargetComponent : BlastSpellTargetComponent
{
    public IAttackTargetComponent attackTarget = null;

    /// <summary>
    /// Should the default blast be performed as well?
    /// </summary>
    public bool performDefaultBlast = true;

    #region MonoBehaviour Members

    #region Private

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Check for null on attack target
        if (this.attackTarget == null)
        {
            throw new ArgumentNullException("attackTarget");
        }

        // Build target to blast
        this.BlastSpellTarget = new BlastSpellTargetDelegated(this.OnBlast);
    }
    #endregion
    #endregion

    #region Private Methods

    /// <summary>
    /// Propagates the Blast to the AttackTarget
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="blastData">The blast data.</param>
    /// <returns>if busy</returns>
    private bool OnBlast(BlastSpellTargetDelegated target, BlastSpellData blastData)
    {
        // Just apply damage
        this.attackTarget.AttackTarget.SufferDamage((int)blastData.Damage);

        // Returns true when the default blast is to be skipped.
        return false == performDefaultBlast;
    }
    #endregion
}
