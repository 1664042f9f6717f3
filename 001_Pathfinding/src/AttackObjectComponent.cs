/*
 * Holds the owner, target and damage of a spawned attack object; InstantiateAttackObject clones a
 * prefab at a given pose, fetches this component from the clone and initializes it. Initialization
 * runs the overridable OnInitialize first and sets IsInitialized only if that returns without
 * throwing.
 */
using System;
using UnityEngine;

public class AttackObjectComponent : MonoBehaviour {

    public ICharacter Owner { get; protected set; }

    public IAttackTarget Target { get; protected set; }

    public int Damage { get; protected set; }

    public bool IsInitialized { get; private set; }

    public Transform Transform { get; private set; }

    private void Awake() {
        this.Transform = base.transform;
    }

    private void Start() {
    }

    public void Initialize(ICharacter owner, IAttackTarget target, int damage) {
        this.OnInitialize(owner, target, damage);
        this.IsInitialized = true;
    }

    /// <summary>
    /// Subclasses override this to add setup; a null owner or target throws before any property is
    /// assigned.
    /// </summary>
    protected virtual void OnInitialize(ICharacter owner, IAttackTarget target, int damage) {
        if(owner == null)
            throw new ArgumentNullException("owner");
        if(target == null)
            throw new ArgumentNullException("target");
        this.Transform = this.transform;
        this.Owner = owner;
        this.Target = target;
        this.Damage = damage;
    }

    public static GameObject InstantiateAttackObject(GameObject prefab, ICharacter owner, IAttackTarget target, int damage, Vector3 position, Quaternion orientation) {
        GameObject instance = UnityEngine.Object.Instantiate(prefab, position, orientation) as GameObject;
        AttackObjectComponent attackObject = ObjectUtils.SafeGetComponent<AttackObjectComponent>(instance);
        attackObject.Initialize(owner, target, damage);
        return instance;
    }
}
