/*
 * Supplies a gems cost and a bio-mass cost, built in Awake from non-negative inspector values, as
 * the two conditions returned by OnGetConditions.
 */
using System;

public class GemsBioMassCostComponent : IConditionsCollectionComponent
{
    public GemsCost GemsCost { get; protected set; }
    public BioMassCost BioMassCost { get; protected set; }

    public int gems;
    public int bioMass;

    void Awake()
    {
        if (this.bioMass < 0)
        {
            throw new ArgumentOutOfRangeException("bioMass", "Has to be grater or equal 0");
        }

        if (this.gems < 0)
        {
            throw new ArgumentOutOfRangeException("gems", "Has to be grater or equal 0");
        }

        this.GemsCost = new GemsCost(this.gems);
        this.BioMassCost = new BioMassCost(this.bioMass);
    }

    /// <summary>
    /// Both properties stay null until Awake has run, so an earlier call returns an array holding
    /// two nulls.
    /// </summary>
    protected override ICondition[] OnGetConditions()
    {
        return new ICondition[] { this.GemsCost, this.BioMassCost };
    }
}
