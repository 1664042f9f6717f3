/*
 * Holds four burn parameters, set directly or taken from a three-element float array plus a
 * separate duration; the TechnologyData constructor reads its values field, and both array paths
 * go through SetValues, which enforces the length.
 */
#region BurnSpellData

public class BurnSpellData
{
    public BurnSpellData(float degenerateStrength, float damagePerSecond, float incinerationDuration, float degenerationDuration)
    {
        this.DegenerateStrength = degenerateStrength;
        this.DamagePerSecond = damagePerSecond;
        this.IncinerationDuration = incinerationDuration;
        this.DegenerationDuration = degenerationDuration;
    }

    public BurnSpellData(TechnologyData technologyData, float burningEffectDuration)
    {
        if (technologyData == null)
        {
            throw new System.NullReferenceException("technologyData");
        }

        this.SetValues(technologyData.values, burningEffectDuration);
    }

    public BurnSpellData(float[] values, float burningEffectDuration)
    {
        this.SetValues(values, burningEffectDuration);
    }

    public float DegenerateStrength { get; set; }

    public float DamagePerSecond { get; set; }

    public float IncinerationDuration { get; set; }

    public float DegenerationDuration { get; set; }
    
    public void SetValues(float[] values, float burningEffectDuration)
    {
        if (values == null)
        {
            throw new System.NullReferenceException("values");
        }

        // Exactly three entries are needed: indexes 0, 1 and 2 become strength, damage per second
        // and incineration duration, so a length of 2 or 4 throws GameException.
        if (values.Length != 3)
        {
            throw new GameException("Values array should be of length 3");
        }

        this.DegenerateStrength = values[0];
        this.DamagePerSecond = values[1];
        this.IncinerationDuration = values[2];
        // The degeneration duration never comes from the array, only from burningEffectDuration.
        this.DegenerationDuration = burningEffectDuration;
    }
}
#endregion
