/*
 * Registers an enemy arrival entry with the island info manager. Once per refresh interval it
 * rolls whether to schedule a character-creation game event. The roll uses the summed fruit and/or
 * animal smell. Outside [minSmell, maxSmell] nothing happens. Otherwise the chance is
 * initialPropability plus smell times propabilityPerSmell, capped at propabilityCap. A success
 * queues the event after a random delay.
 */
using UnityEngine;
using Pathfinding;

public class GenericSmellBasedDropComponent : MonoBehaviour
{
    public CharacterType characterType;
    public GameEventType gameEventType;

    private float currentIntervalTime = 0;

    [HideInInspector]
    [SerializeField]
    public TagMask tagMask;

    public bool fruitSmell;
    public bool animalSmell;

    public float minSmell;
    public float initialPropability;

    public float refreshInterval = 1f;

    public float maxSmell = 1000f;
    public float propabilityPerSmell = 0.01f;
    public float propabilityCap = 1f;

    public float minTimeToEvent = 10f;
    public float maxTimeToEvent = 15f;

    // Use this for initialization
    void Awake()
    {
        // A random starting offset within one interval spreads the first rolls of several
        // instances over different frames.
        currentIntervalTime = UnityEngine.Random.value * refreshInterval;
    }

    void Start()
    {
        var data = new CharacterArrivalData(this.characterType, this.fruitSmell, this.animalSmell, this.minSmell, this.maxSmell);
        GameRoot.Instance.IslandInfoManager.AddEnemyCharacterArrivalData(data);
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.deltaTime == 0)
        {
            return;
        }

        var tmp_DeltaTime = Time.deltaTime;
        currentIntervalTime -= tmp_DeltaTime;

        // At most one roll per frame, and the timer restarts at refreshInterval, discarding any
        // overshoot.
        if (currentIntervalTime < 0)
        {
            UpdateDrop();

            currentIntervalTime = refreshInterval;
        }
    }

    private void UpdateDrop()
    {
        var tmp_smell = 0f;

        if (this.fruitSmell == true)
        {
            tmp_smell += GameRoot.Instance.SmellManager.FruitsSmell.Value;
        }

        if (this.animalSmell == true)
        {
            tmp_smell += GameRoot.Instance.SmellManager.AnimalsSmell.Value;
        }

        // Both bounds are inclusive; if neither smell flag is set, smell is 0 and passes only when
        // minSmell is at most 0.
        if (tmp_smell < this.minSmell || tmp_smell > this.maxSmell)
        {
            return;
        }

        // Example: initial 0.1, smell 50, per-smell 0.01 gives 0.6; with a cap of 0.5 the chance
        // is 0.5.
        var tmp_propabilityToDrop = initialPropability + tmp_smell * this.propabilityPerSmell;
        tmp_propabilityToDrop = Mathf.Min(tmp_propabilityToDrop, this.propabilityCap);

        var tmp_random = UnityEngine.Random.value;

        if (tmp_random < tmp_propabilityToDrop)
        {
            // The delay is drawn from [minTimeToEvent, maxTimeToEvent] and passed to the event
            // along with the tag mask.
            var tmp_timeToEvent = UnityEngine.Random.Range(this.minTimeToEvent, this.maxTimeToEvent);
            GameRoot.Instance.GameEventsManager.Add(new CreateCharacterGameEvent(gameEventType, tmp_timeToEvent, this.characterType, this.tagMask));
        }
    }
}
