/*
 * In Awake, creates a NotificationCenter from the scale settings and hands it each notification
 * prefab, throwing on the first one that is not assigned. It then broadcasts a creation message
 * carrying the center. Update drives the center with the frame time except while paused.
 */
using System;
using UnityEngine;

public class NotificationCenterComponent : MonoBehaviour
{
    #region Public fields

    /// <summary>
    /// One prefab per notification kind; all thirteen must be assigned or Awake throws.
    /// </summary>
    public GameObject electricityNotificationPrefab;
    public GameObject psiNotificationPrefab;
    public GameObject bioMassNotificationPrefab;
    public GameObject damageNotificationPrefab;
    public GameObject healthNotificationPrefab;
    public GameObject staminaNotificationPrefab;
    public GameObject exhaustationNotificationPrefab;
    public GameObject exhaustedNotificationPrefab;
    public GameObject adultNotificationPrefab;
    public GameObject woundedNotificationPrefab;
    public GameObject immuneNotificationPrefab;
    public GameObject localizeNotificationPrefab;
    public GameObject dangerNotificationPrefab;

    /// <summary>
    /// These three values are read only once, in Awake, and passed to the constructor in this
    /// order; later changes have no effect.
    /// </summary>
    public float distanceFOVScaleFactor = 1000.0f;
    public float minScale = 0.2f;
    public float maxScale = 1.0f;

    #endregion

    #region Private properties

    private NotificationCenter NotificationCenter { get; set; }

    #endregion

    #region MonoBehaviour

    public void Awake()
    {
        // Created before the checks, so a missing prefab throws after the earlier prefabs are
        // already set, and the creation message is never sent.
        this.NotificationCenter = new NotificationCenter(this.distanceFOVScaleFactor, this.minScale, this.maxScale);
        if (this.electricityNotificationPrefab == null) { throw new NullReferenceException("electricityNotificationPrefab"); }
        NotificationCenter.ElectriciNotificationPrefab = electricityNotificationPrefab;
        if (this.psiNotificationPrefab == null) { throw new NullReferenceException("psiNotificationPrefab"); }
        NotificationCenter.PSINotificationPrefab = psiNotificationPrefab;
        if (this.bioMassNotificationPrefab == null) { throw new NullReferenceException("bioMassNotificationPrefab"); }
        NotificationCenter.BioMassNotificationPrefab = bioMassNotificationPrefab;
        if (this.damageNotificationPrefab == null) { throw new NullReferenceException("damageNotificationPrefab"); }
        NotificationCenter.DamageNotificationPrefab = damageNotificationPrefab;
        if (this.healthNotificationPrefab == null) { throw new NullReferenceException("healthNotificationPrefab"); }
        NotificationCenter.HealthNotificationPrefab = healthNotificationPrefab;
        if (this.staminaNotificationPrefab == null) { throw new NullReferenceException("staminaNotificationPrefab"); }
        NotificationCenter.StaminaNotificationPrefab = staminaNotificationPrefab;
        if (this.exhaustationNotificationPrefab == null) { throw new NullReferenceException("exhaustationNotificationPrefab"); }
        NotificationCenter.ExhaustationNotificationPrefab = exhaustationNotificationPrefab;
        if (this.exhaustedNotificationPrefab == null) { throw new NullReferenceException("exhaustedNotificationPrefab"); }
        NotificationCenter.ExhaustedNotificationPrefab = exhaustedNotificationPrefab;
        if (this.adultNotificationPrefab == null) { throw new NullReferenceException("adultNotificationPrefab"); }
        NotificationCenter.AdultNotificationPrefab = adultNotificationPrefab;
        if (this.woundedNotificationPrefab == null) { throw new NullReferenceException("woundedNotificationPrefab"); }
        NotificationCenter.WoundedNotificationPrefab = woundedNotificationPrefab;
        if (this.immuneNotificationPrefab == null) { throw new NullReferenceException("immuneNotificationPrefab"); }
        NotificationCenter.ImmuneNotificationPrefab = immuneNotificationPrefab;
        if (this.localizeNotificationPrefab == null) { throw new NullReferenceException("localizeNotificationPrefab"); }
        NotificationCenter.LocalizeNotificationPrefab = localizeNotificationPrefab;
        if (this.dangerNotificationPrefab == null) { throw new NullReferenceException("dangerNotificationPrefab"); }
        NotificationCenter.DangerNotificationPrefab = dangerNotificationPrefab;
        // Broadcast last, so listeners receive a center with every prefab set.
        Messenger.Broadcast(MessangerMessage.NotificationCenterCreated, new CreationMessage<INotificationCenter>(MessangerMessage.NotificationCenterCreated, this.NotificationCenter));
    }

    private void Update()
    {
        // A zero frame time skips the update, so notifications are not advanced while paused.
        if (Time.deltaTime == 0.0f)
        {
            return;
        }
        this.NotificationCenter.Update(Time.deltaTime);
    }

    #endregion
}
