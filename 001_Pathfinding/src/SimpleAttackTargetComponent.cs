/*
 * Damageable target with integer health. Awake seeds health and max health from the inspector
 * value, and SufferDamage lowers health and shows a damage notification. Reaching zero spawns an
 * optional prefab, activates objects and destroys the GameObject. SetMaxHealth changes the maximum
 * and can keep health at the same proportion.
 */
using UnityEngine;

public class SimpleAttackTargetComponent : IAttackTargetComponent, IAttackTarget
{
    public int health = 10;
    public float size;
    public GameObject onDestroyPrefab;
    public bool onDestroyPrefabInheritLocalScale;
    private ValueObject<int> healthObject;
    private ValueObject<int> maxHealthObject;
    public GameObjectsActivation activateOnDestroy;
    public Transform notificationPosition;

    void Awake()
    {
        healthObject = new ValueObject<int>(this, true);
        healthObject.SetByPassReadOnly(health);
        
        maxHealthObject = new ValueObject<int>(this, true);
        maxHealthObject.SetByPassReadOnly(health);

        Position = new Vector3Transform(transform);
        AttackTarget = this;

        if (notificationPosition == null)
        {
            notificationPosition = transform;
        }
        // Damage notifications appear at notificationPosition, which falls back to this transform.
        NotificationPosition = new Vector3Transform(notificationPosition);
    }


    public IValueObject<int> Health { get { return healthObject; } }
    public IValueObject<int> MaxHealth { get { return maxHealthObject; } }
    private IVector3 NotificationPosition { get; set; }

    public void SetMaxHealth(int newMaxHealth, bool modifyHealth)
    {
        // Example: health 5 of 10 with a new max of 20 and modifyHealth gives 10; health 1 of 3
        // with a new max of 10 gives 3, since the cast truncates 3.33.
        var currentProportion = (float)Health.Value / (float)MaxHealth.Value;

        // Max health changes before health, so MaxHealth listeners run while health still holds
        // the old value.
        maxHealthObject.SetByPassReadOnly(newMaxHealth);

        if (modifyHealth)
        {
            healthObject.SetByPassReadOnly((int)(newMaxHealth * currentProportion));
        }
    }

    #region IAttackTarget implementation

    public object Object { get; protected set; }
    public bool IsAvailable { get { return Position.IsAvailable; } }
    public IVector3 Position { get; protected set; }
    public float Size { get { return size; } }
    public void SufferDamage(int damage)
    {
        // Once health is at zero the target ignores further hits, so no notification or second
        // destruction follows.
        if (healthObject.Value <= 0)
        {
            return;
        }
        var textNotification = GameRoot.Instance.NotificationCenter.GetDamageNotification(NotificationPosition, damage.ToString());

        var ntContr = new ShowHideNotificationController(textNotification);

        int nextHealth = healthObject.Value - damage;
        // Health is clamped at zero; for example, 3 health and 5 damage leave 0 and trigger
        // destruction.
        if (nextHealth < 0)
        {
            nextHealth = 0;
        }
        
        healthObject.SetByPassReadOnly(nextHealth);

        if (healthObject.Value <= 0)
        {
            DoDestruction();
        }
    }

    public void SufferDamage(object inflictor, int damage)
    {
        SufferDamage(damage);
    }

    #endregion

    private void DoDestruction()
    {
        if (onDestroyPrefab)
        {
            var go = Instantiate(onDestroyPrefab, transform.position, transform.rotation) as GameObject;

            if (onDestroyPrefabInheritLocalScale)
            {
                go.transform.localScale = transform.localScale;
            }
        }

        activateOnDestroy.Activate();

        Destroy(gameObject);
    }
}
