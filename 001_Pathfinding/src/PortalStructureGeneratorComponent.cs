/*
 * Turns a construction yard into a portal that mims charge up. Update watches activationObject and
 * broadcasts the optional started condition the first time it is active in the hierarchy. Until
 * then, and after completion, the yard reports no free cells. Construction seconds advance a
 * progress fraction that switches on staged element groups. Reaching mimsSecondsToActivate
 * broadcasts the completed condition and stops further construction.
 */
using UnityEngine;

public class PortalStructureGeneratorComponent : ControlableConstructionYardStructureGeneratorComponent
{
    public GameObject activationObject;
    public float mimsSecondsToActivate = 10f;

    public string portalStartedConditionName = string.Empty;
    public string portalCompletedConditionName = string.Empty;

    public PortalElementsData[] progressActivationObjects;

    /// <summary>
    /// Stays false unless set elsewhere. When true, seconds are only counted once every spot is
    /// engaged.
    /// </summary>
    private bool addSecondsWhenAllSpotsEngaged;

    [System.Serializable]
    public class PortalElementsData
    {
        public float progressPosition;
        public GameObjectsActivation activationObjects;

        /// <summary>
        /// Activate runs its objects once; repeat calls return early.
        /// </summary>
        public bool Activated { get; protected set; }

        public void Activate()
        {
            if (this.Activated)
            {
                return;
            }
            this.Activated = true;

            this.activationObjects.Activate();
        }
    }

    private bool IsEnabled
    {
        get;
        set;
    }
    private float Progress
    {
        get;
        set;
    }
    private bool Completed
    {
        get;
        set;
    }
    private bool Started
    {
        get;
        set;
    }

    private void Update()
    {
        this.IsEnabled = this.activationObject.activeInHierarchy;
        if (this.IsEnabled && ! this.Started)
        {
            this.Started = true;

            if (! string.IsNullOrEmpty(this.portalStartedConditionName))
            {
                Messenger.Broadcast<NamedConditionMessage>(MessangerMessage.NamedConditionCompleted,
                    new NamedConditionMessage(this.portalStartedConditionName));
            }
        }
    }

    protected override bool OnHasFreeCells()
    {
        // Returning false hides the portal from workers before it is enabled and after it is
        // completed.
        if (Completed || !IsEnabled)
        {
            return false;
        }
        return base.OnHasFreeCells();
    }
    protected override bool OnAddConstructionSeconds(float seconds)
    {
        if (addSecondsWhenAllSpotsEngaged && HasFreeCells())
        {
            return true;
        }

        base.OnAddConstructionSeconds(seconds);

        this.UpdatePortal();
        // Returning false tells the base yard that activation is finished; true keeps the work
        // going.
        if (CurrentConstructionSeconds >= mimsSecondsToActivate)
        {
            this.PortalActivationCompleted();
            return false;
        }
        return true;
    }

    private void UpdatePortal()
    {
        // For example, 5 of 10 seconds gives 0.5, which activates every element whose
        // progressPosition is 0.5 or lower. Elements already activated are skipped by their own
        // flag.
        float realProgress = Mathf.Clamp01(this.CurrentConstructionSeconds / this.mimsSecondsToActivate);

        foreach (PortalElementsData element in this.progressActivationObjects)
        {
            if (element.progressPosition <= realProgress)
            {
                element.Activate();
            }
        }
    }

    private void PortalActivationCompleted()
    {
        if (! string.IsNullOrEmpty(this.portalCompletedConditionName))
        {
            Messenger.Broadcast<NamedConditionMessage>(MessangerMessage.NamedConditionCompleted,
                new NamedConditionMessage(this.portalCompletedConditionName));
        }

        this.Completed = true;
    }
}
