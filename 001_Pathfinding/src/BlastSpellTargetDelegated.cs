/*
 * Carries blast parameters in a value struct and routes each Blast call on an IBlastSpellTarget to
 * a delegate given at construction, which receives the target itself plus the data and decides the
 * boolean result.
 */
using System;

#region BlastSpellData

public struct BlastSpellData
{
    public float Force { get; set; }

    public UnityEngine.Vector3 Position { get; set; }

    public float Range { get; set; }

    public float UpwardModifier { get; set; }

    public float Damage { get; set; }


}
#endregion

/// <summary>
/// A disguised IBlastSpellTarget object
/// </summary>
public class BlastSpellTargetDelegated : IBlastSpellTarget
{
    public BlastSpellTargetDelegated(Func<BlastSpellTargetDelegated, BlastSpellData, bool> blastDelegate)
    {
        if (blastDelegate == null)
        {
            throw new ArgumentNullException("blastDelegate");
        }

        this.BlastDelegate = blastDelegate;
    }

    public Func<BlastSpellTargetDelegated, BlastSpellData, bool> BlastDelegate { get; protected set; }

    public bool Blast(BlastSpellData blastData)
    {
        // Passing this lets one delegate serve many targets and still tell them apart; the struct
        // argument reaches it as a copy.
        return this.BlastDelegate.Invoke(this, blastData);
    }
}
