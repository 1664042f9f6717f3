/*
 * Places an indicator for each scheduled game event on a line from a present point to a far-future
 * point, at a distance set by the event's remaining time as a share of timelineSeconds. Start
 * reads the three prediction upgrades, subscribes to the events manager, and builds indicators for
 * the events already listed. Later additions and removals create or destroy indicators through the
 * handler. Update moves each indicator every frame and shows or hides it by its band, the band's
 * upgrade and the event's visibility flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimelineControlComponent : MonoBehaviour
{
    /// <summary>
    /// Maps each event to the transform of its spawned indicator.
    /// </summary>
    private Dictionary<IGameEvent, Transform> gameEventsIndicators = new Dictionary<IGameEvent, Transform>();
    public Transform presentPosition;
    public Transform farFutureEndPosition;
    public GameEventIndicator[] eventIndicators;
    public float timelineSeconds = 60f;
    /// <summary>
    /// Band edges as fractions of the timeline: close runs from 0 to closeFuterEnd, middle runs up
    /// to middleFuterEnd, and far runs up to 1.
    /// </summary>
    public float closeFuterEnd = 0.3f;
    public float middleFuterEnd = 0.6f;

    private float CloseFutureLength { get; set; }
    private float MiddleFutureLength { get; set; }
    private float FarFutureLength { get; set; }

    private UpgradeTimeBasedProgressState FuturePredictionL1 { get; set; }
    private UpgradeTimeBasedProgressState FuturePredictionL2 { get; set; }
    private UpgradeTimeBasedProgressState FuturePredictionL3 { get; set; }

    private void Awake()
    {
        if (presentPosition == null)
        {
            throw new NullReferenceException("presentPosition");
        }

        if (farFutureEndPosition == null)
        {
            throw new NullReferenceException("farFutureEndPosition");
        }
    }

    void Start()
    {
        FuturePredictionL1 = GameRoot.Instance.UpgradesManager.TechnologyFuturePredictionL1;
        FuturePredictionL2 = GameRoot.Instance.UpgradesManager.TechnologyFuturePredictionL2;
        FuturePredictionL3 = GameRoot.Instance.UpgradesManager.TechnologyFuturePredictionL3;
        GameRoot.Instance.GameEventsManager.CollectionChanged += GameEvents_CollectionChanged;

        var gameEvents = new List<IGameEvent>(GameRoot.Instance.GameEventsManager);
        foreach (var gameEvent in gameEvents)
        {
            var indicator = CreateIndicatorForGameEvent(gameEvent);

            gameEventsIndicators.Add(gameEvent, indicator);
        }
    }

    private void GameEvents_CollectionChanged(object sender, CollectionChangedEventArgs<IGameEvent> args)
    {
        // Only additions and removals are handled. An event already in the map makes
        // Dictionary.Add throw, and removing an event with no indicator throws at the indexer.
        switch (args.CollectionChangeType)
        {
            case CollectionChangeType.Added:
                {
                    gameEventsIndicators.Add(args.Item, CreateIndicatorForGameEvent(args.Item));
                    break;
                }
            case CollectionChangeType.Removed:
                {
                    gameEventsIndicators[args.Item].Destroy();
                    gameEventsIndicators.Remove(args.Item);
                    break;
                }
        }
    }

    void Update()
    {
        var dT = Time.deltaTime;

        // Positions are recomputed every frame because each event's time to activation drives its
        // position.
        foreach(KeyValuePair<IGameEvent, Transform> keyValue in gameEventsIndicators)
        {
            var isVisibleOnTimeline = false;
            var position = CalculateIndicatorPosition(keyValue.Key, out isVisibleOnTimeline);

            keyValue.Value.position = position;

            if(!isVisibleOnTimeline)
            {
                keyValue.Value.gameObject.SetActive(false);
            }
            else
            {
                keyValue.Value.gameObject.SetActive(true);
            }
        }
    }

    private GameObject GetIndicatorPrefab(IGameEvent gameEvent)
    {
        // The first entry whose eventType matches is used; an event type with no entry throws and
        // stops indicator creation.
        foreach(var eventSettings in eventIndicators)
        {
            if (eventSettings.eventType == gameEvent.EventType)
            {
                return eventSettings.indicatorPrefab;
            }
        }

        throw new GameException("Not supported event type!");
    }

    private Transform CreateIndicatorForGameEvent(IGameEvent gameEvent)
    {
        var prefab = GetIndicatorPrefab(gameEvent);

        var isVisibleOnTimeline = false;
        var indicatorPosition = CalculateIndicatorPosition(gameEvent, out isVisibleOnTimeline);

        var indicatorObject = Instantiate(prefab, indicatorPosition, Quaternion.identity) as GameObject;

        // Visibility is set at creation so the indicator starts in the right state before the
        // first Update.
        if (!isVisibleOnTimeline)
        {
            indicatorObject.SetActive(false);
        }
        else
        {
            indicatorObject.SetActive(true);
        }

        return indicatorObject.transform;
    }

    private Vector3 CalculateIndicatorPosition(IGameEvent gameEvent, out bool isVisibleOnTimeline)
    {
        // For example, with timelineSeconds 60, an event 15 s away gives 0.25 and sits a quarter
        // of the way from presentPosition to farFutureEndPosition. Values below 0 or above 1
        // extrapolate past the ends and fall in no band, so they stay hidden.
        var percent = gameEvent.TimeToActivation / timelineSeconds;
        isVisibleOnTimeline = IsEventVisible(gameEvent, percent);

        return farFutureEndPosition.position * percent + presentPosition.position * (1 - percent);
    }

    private bool IsEventVisible(IGameEvent gameEvent, float positionOnTimeline)
    {
        bool isVisible = false;

        GameEventVisibility eventVisibility = gameEvent.GameEventVisibility;

        // An event shows only when its band's upgrade is done or it is always visible, and its
        // flags include that band. For example, 0.25 with the defaults is close future and needs
        // L1 or AlwaysVisible plus CloseFuture. A value exactly on an edge, such as 0.3, belongs
        // to the lower band.
        if (positionOnTimeline >= 0 && positionOnTimeline <= closeFuterEnd)
        {
            if(FuturePredictionL1.IsUpgraded || gameEvent.AlwaysVisible)
            {
                if ((eventVisibility & GameEventVisibility.CloseFuture) == GameEventVisibility.CloseFuture)
                {
                    isVisible = true;
                }
            }
        }
        else if (positionOnTimeline > closeFuterEnd && positionOnTimeline <= middleFuterEnd)
        {
            if (FuturePredictionL2.IsUpgraded || gameEvent.AlwaysVisible)
            {
                if ((eventVisibility & GameEventVisibility.MiddleFuture) == GameEventVisibility.MiddleFuture)
                {
                    isVisible = true;
                }
            }
        }
        else if(positionOnTimeline > middleFuterEnd && positionOnTimeline <= 1)
        {
            if (FuturePredictionL3.IsUpgraded || gameEvent.AlwaysVisible)
            {
                if ((eventVisibility & GameEventVisibility.FarFuture) == GameEventVisibility.FarFuture)
                {
                    isVisible = true;
                }
            }
        }

        return isVisible;
    }

    /// <summary>
    /// Inspector entry that pairs an event type with the prefab spawned for it.
    /// </summary>
    [Serializable]
    public class GameEventIndicator
    {
        public GameEventType eventType;
        public GameObject indicatorPrefab;
    }
}
