using UnityEngine;

public class Fruit : CollectibleObject, IFruit, IGrowable, IDecayable
{
    private float lastUpdateTime = 0.0f;
    private float fruitSmell = 0.0f;
    public int val = 0;

    /// <summary>
    /// The body's starting mass is taken as the mature mass, so fruitBody should be at full size
    /// when it is passed in. The fruit starts fully grown.
    /// </summary>
    public Fruit(CollectibleType fruitType, Rigidbody fruitBody, float lifespan, int fruitValue, int fruitSmell, bool burnable)
        : base(fruitType, fruitBody)
    {
        this.Burnable = burnable;
        this.MatureSubjectMass = fruitBody.mass;
        this.Lifetime = lifespan;
        this.LifeTimeLeft = lifespan;
        this.Value = fruitValue;
        this.fruitSmell = fruitSmell;

        if (this.Burnable)
        {
            BurnSpellTargetComponent burnSpellTarget = fruitBody.gameObject.AddComponent<BurnSpellTargetComponent>();
            burnSpellTarget.BurnSpellTarget = new BurnSpellTargetDelegated(this.OnBurnSpell);
        }

        this.FarmingUpgrade = GameRoot.Instance.UpgradesManager.TechnologyFarm;
        this.FarmingUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.TechnologyFarm);

        // The smell is announced once at creation; its strength is read live through
        // OnGetSmellValue.
        ISmell fruitSmellComp = new SmellDelegated(this, this.OnGetSmellValue);
        Messenger.Broadcast<SmellAppearedMessage>(MessangerMessage.FruitSmellAppeared, new SmellAppearedMessage(fruitSmellComp));
        Messenger.Broadcast<FruitAppearedMessage>(MessangerMessage.FruitAppeared, new FruitAppearedMessage(this));
    }

    public event System.EventHandler<System.EventArgs> Exploded;

    /// <summary>
    /// Determines whether the object is burnable.
    /// </summary>
    public bool Burnable { get; private set; }

    /// <summary>
    /// Determines whether the object is currently burning.
    /// </summary>
    private bool IsBurning { get; set; }

    /// <summary>
    /// Gets the total time of the object burning.
    /// </summary>
    private float BurningTime { get; set; }

    /// <summary>
    /// Gets the current time of the object burning.
    /// </summary>
    private float CurrentBurningTime { get; set; }

    /// <summary>
    /// Gets the subject mass required for this object to be seeded and then to mature into a fruit bearing tree.
    /// </summary>
    public float MatureSubjectMass { get; protected set; }

    /// <summary>
    /// The currently gotten farming upgrade state.
    /// </summary>
    private UpgradeTimeBasedProgressState FarmingUpgrade { get; set; }

    /// <summary>
    /// The farming upgrade data values for calculating the upgraded object properties. 
    /// </summary>
    private TechnologyData FarmingUpgradeData { get; set; }

    /// <summary>
    /// The smell scales with growth. A smell of 10 at growth 0.5 gives 5.
    /// </summary>
    private float OnGetSmellValue()
    {
        return fruitSmell * this.GetGrowthRatio();
    }

    /// <summary>
    /// Repeat hits while the fruit is burning are ignored, so the first burn duration applies.
    /// </summary>
    private void OnBurnSpell(BurnSpellData burnSpellData, IVector3 position)
    {
        if (this.IsBurning)
        {
            return;
        }
        this.IsBurning = true;
        this.BurningTime = burnSpellData.DegenerationDuration;
        this.CurrentBurningTime = 0.0f;
    }

    /// <summary>
    /// Determines whether the fruit is in it's final state.
    /// </summary>
    public bool IsFullyGrown { get { return (growthStadium >= 1.0f); } }

    private float growthStadium = 1.0f;
    /// <summary>
    /// Zero becomes float.Epsilon, so scale and mass never drop exactly to zero.
    /// </summary>
    public void SetGrowthRatio(float growthStadium) 
    {
        if(growthStadium == 0.0f)
        {
            growthStadium = float.Epsilon;
        }

        this.growthStadium = growthStadium;
        this.Refresh();
    }

    public float GetGrowthRatio() { return growthStadium; }

    /// <summary>
    /// Gets the overall lifetime of this object.
    /// </summary>
    public float Lifetime { get; protected set; }

    /// <summary>
    /// Gets the rest time left that remains until the destruction of this object.
    /// </summary>
    public float LifeTimeLeft { get; protected set; }

    /// <summary>
    /// Determines whether the object is decaying and thus the <see cref="LifeTimeLeft"/> decreases.
    /// </summary>
    public bool IsDecaying { get; set; }

    /// <summary>
    /// The value that is retrieved, when the fruit is collected.
    /// </summary>
    public int Value
    {
        // With the farm upgrade, the value is raised by values[0] and truncated. A value of 10
        // with values[0] = 0.25 gives 12.
        get 
        {
            return this.FarmingUpgrade.IsUpgraded ? (int)(this.val * (1 + this.FarmingUpgradeData.values[0])) : this.val; 
        }
        protected set 
        {
            this.val = value; 
        }
    }

    /// <summary>
    /// Scale and mass both follow growth linearly.
    /// </summary>
    private void Refresh()
    {
        this.Rigidbody.gameObject.transform.localScale = Vector3.one * growthStadium;
        this.Rigidbody.mass = MatureSubjectMass * growthStadium;
    }

    public override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);
        UpdateDecay(dTime);
        UpdateBurning(dTime);
    }

    private void UpdateDecay(float dTime)
    {
        if (!this.IsDecaying)
        {
            return;
        }

        // Explodes only once the remaining time goes below zero, not when it reaches exactly zero.
        LifeTimeLeft -= dTime;
        if (LifeTimeLeft < 0.0f)
        {
            Explode();
        }
    }

    public void Explode()
    {
        if (Exploded != null)
        {
            Exploded(this, System.EventArgs.Empty);
        }

        this.Destroy();
    }

    /// <summary>
    /// The scale shrinks linearly over the burn duration from the current growth size. At halfway
    /// with growth 0.8 the scale is 0.4, and the fruit is destroyed at 0.
    /// </summary>
    private void UpdateBurning(float dTime)
    {
        if (!this.IsBurning)
        {
            return;
        }
        
        this.CurrentBurningTime += dTime;
        float ratio = 1.0f - (this.CurrentBurningTime / this.BurningTime);
        ratio = Mathf.Clamp01(ratio) * growthStadium;

        if (this.Rigidbody != null)
        {
            this.Rigidbody.transform.localScale = new Vector3(ratio, ratio, ratio);
        }

        if (ratio <= 0.0f)
        {
            this.Destroy();
        }
    }
}
