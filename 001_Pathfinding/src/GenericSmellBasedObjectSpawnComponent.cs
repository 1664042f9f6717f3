/*
 * Schedules the creation of a prefab at a random cell through game events, driven by island smell.
 * Every refreshInterval it sums the selected smells. When the total lies within [minSmell,
 * maxSmell], it either drops at once the first time (firstDropASAP) or rolls a capped probability
 * that grows with smell. When isCharacterDrop is set, one arrival entry is built in Awake,
 * registered in Start and removed in OnDestroy, so the same instance is added and removed.
 */
using UnityEngine;
using Pathfinding;

public class GenericSmellBasedObjectSpawnComponent : MonoBehaviour
{
    public GameObject objectPrefab;
    public GameEventType gameEventType;

    public bool isCharacterDrop;
    public CharacterType characterType;

    private float currentIntervalTime = 0;
    private ICharacterArrivalData CharacterArrivalData { get; set; }

    public float spawnHeight = 0f;

    [SerializeField]
    [HideInInspector]
    public TagMask tagMask;

    public bool fruitSmell;
    public bool animalSmell;

    public float minSmell;
    public float initialPropability;

    public bool firstDropASAP = false;
    private bool FirstDropASAPPerformed { get; set; }

    public float refreshInterval = 1f;

    public float maxSmell = 1000f;
    public float propabilityPerSmell = 0.01f;
    public float propabilityCap = 1f;

    public float minTimeToEvent = 10f;
    public float maxTimeToEvent = 15f;

    // Use this for initialization
    void Awake()
    {
        // A negative maxSmell means there is no upper bound.
        if (this.maxSmell < 0f)
        {
            this.maxSmell = float.MaxValue;
        }

        // A random initial phase within one interval staggers when separate instances first check.
        currentIntervalTime = UnityEngine.Random.value * refreshInterval;
        if (this.isCharacterDrop == true)
        {
            this.CharacterArrivalData = new CharacterArrivalData(this.characterType, this.fruitSmell, this.animalSmell, this.minSmell, this.maxSmell);
        }
    }

    void Start()
    {
        if (this.isCharacterDrop == true)
        {
            GameRoot.Instance.IslandInfoManager.AddEnemyCharacterArrivalData(this.CharacterArrivalData);
        }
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

        // The timer restarts without carrying the overshoot, so there is at most one check per
        // frame.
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

        // maxSmell was already replaced in Awake, so this fallback only matters if it is set
        // negative afterwards.
        if (tmp_smell < this.minSmell || tmp_smell > (this.maxSmell < 0f ? float.MaxValue : this.maxSmell))
        {
            return;
        }

        // The first in-range refresh drops without a roll; later refreshes use the probability
        // below.
        if (this.firstDropASAP && FirstDropASAPPerformed == false)
        {
            FirstDropASAPPerformed = true;
            DoDrop();
            return;
        }

        // Example: initial 0, smell 200, per-smell 0.01 gives 2, capped to propabilityCap 1, so
        // every roll succeeds.
        var tmp_propabilityToDrop = initialPropability + tmp_smell * this.propabilityPerSmell;
        tmp_propabilityToDrop = Mathf.Min(tmp_propabilityToDrop, this.propabilityCap);

        var tmp_random = UnityEngine.Random.value;

        if (tmp_random < tmp_propabilityToDrop)
        {
            DoDrop();
        }
    }

    private void DoDrop()
    {
        var tmp_timeToEvent = UnityEngine.Random.Range(this.minTimeToEvent, this.maxTimeToEvent);
        // Only the tagsChange bits of tagMask are passed, cast to uint; spawnHeight lifts the
        // spawn point along world up.
        GameRoot.Instance.GameEventsManager.Add(new CreateGameObjectAtRandomCellGameEvent(gameEventType, tmp_timeToEvent, this.objectPrefab, (uint)this.tagMask.tagsChange, Vector3.up * this.spawnHeight));
    }

    void OnDestroy()
    {
        if (this.isCharacterDrop == true)
        {
            GameRoot.Instance.IslandInfoManager.RemoveEnemyCharacterArrivalData(this.CharacterArrivalData);
        }
    }
}
