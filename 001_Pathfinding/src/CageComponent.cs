/*
 * Drives a cage through a fixed sequence. It grows from minimalScale to full size without gravity,
 * then falls once it is full size. After touching a layer in cageActivationCollisionMask it waits
 * staysOnGroundTime, closes its floor and rises until it is hoverHeight from where it closed,
 * where a kinematic hook and locked joint hold it. While hovering, one of two lifetimes counts
 * down depending on whether locomotionSuspender holds characters; then the colour alpha fades over
 * dimnishCageTime. If hovering has not begun within forceToHoveringAfterTime, the cage enters that
 * stage without a hook.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CageComponent : MonoBehaviour {
    public LayerMask cageActivationCollisionMask;

    public float scalingTime = 1.0f;
    public float minimalScale = 0.001f;

    public GameObject cageFloor;
    public Transform cageTop;
    public Vector3 initialVelocity = Vector3.zero;
    public Vector3 ascendingVelocity = Vector3.up;

    /// <summary>
    /// Counted down in place once the ground is touched; the field itself is consumed and does not
    /// reset.
    /// </summary>
    public float staysOnGroundTime = 1.5f;
    public float hoverHeight = 5.0f;
    public float emptyCageLifeTime = 1.0f;
    public float fullCageLifeTime = 2.0f;

    public float dimnishCageTime = 1.0f;
    public string colorProperty = "_Color";

    public SoundInfoData appearSound;

    public CharacterLocomotionSuspendedTriggerComponent locomotionSuspender;

    public float forceToHoveringAfterTime = 5.0f;

    public bool IsCageGroundTouched {
        get;
        set;
    }

    /// <summary>
    /// Position where the cage closed; ascent height is the straight-line distance from it.
    /// </summary>
    private Vector3 HoverReferencePosition {
        get;
        set;
    }

    private float CurrentScalingTime {
        get;
        set;
    }

    private IValueObject<bool> IsCageClosed {
        get;
        set;
    }

    public bool IsCageAscending {
        get;
        set;
    }

    public bool IsCageHovering {
        get;
        set;
    }

    private float CurrentDimnishCageTime {
        get;
        set;
    }

    /// <summary>
    /// Per-renderer material instances whose alpha is faded; they are created in Awake and
    /// destroyed in OnDestroy.
    /// </summary>
    private List<Material> DimnishMaterials {
        get;
        set;
    }

    /// <summary>
    /// Kinematic anchor created at cageTop when the ascent reaches hoverHeight; OnDestroy removes
    /// it with the cage.
    /// </summary>
    public GameObject CageHook {
        get;
        set;
    }
    
    void Awake() {
        if (locomotionSuspender == null) {
            throw new NullReferenceException("locomotionSuspender");
        }

        if (cageFloor == null) {
            throw new NullReferenceException("cageFloor");
        }
        // The floor stays hidden until IsCageClosed becomes true.
        cageFloor.SetActive(false);
        IsCageClosed = new ValueObject<bool>(this, false);
        IsCageClosed.ValueChanged += IsCageClosed_ValueChanged;

        List<Renderer> allRenderers = ObjectUtils.FindComponentsDown<Renderer>(transform);

        this.DimnishMaterials = new List<Material>(allRenderers.Count);

        foreach (Renderer renderer in allRenderers) {
            // Checks the shared material but stores renderer.material, which gives this renderer
            // its own instance, so fading does not touch other objects sharing the material.
            if (renderer.sharedMaterial.HasProperty(colorProperty)) {
                DimnishMaterials.Add(renderer.material);
            }
        }
    }

	// Use this for initialization
	void Start () {
        this.CurrentScalingTime = scalingTime;
        this.CurrentDimnishCageTime = dimnishCageTime;

        // initialVelocity is applied once as an instant velocity change, independent of mass.
        rigidbody.AddForce(initialVelocity, ForceMode.VelocityChange);

        // With a nonzero scalingTime the cage starts tiny and floats until Update grows it to full
        // size; with zero it keeps its authored scale and has gravity at once.
        if (this.CurrentScalingTime != 0.0f) {
            transform.localScale = Vector3.one * minimalScale;
            rigidbody.useGravity = false;
        } else {
            rigidbody.useGravity = true;
        }

        if (appearSound != null && appearSound.soundName != SoundName._none) {
            SoundInfo appearSoundInfo = new SoundInfo(appearSound, true);
            GameRoot.Instance.SoundManager.PlaySound(appearSoundInfo);
        }
	}

    void FixedUpdate() {
        if (IsCageAscending) {
            // Each physics step adds the difference to ascendingVelocity, applied at cageTop
            // rather than the centre of mass, which also adds torque about that point.
            Vector3 velocityChange = ascendingVelocity - rigidbody.velocity;
            float currentHeight = (transform.position - HoverReferencePosition).magnitude;
            rigidbody.AddForceAtPosition(velocityChange, cageTop.position, ForceMode.VelocityChange);
            // Distance counts in any direction from HoverReferencePosition, so sideways drift also
            // counts toward hoverHeight.
            if (currentHeight >= hoverHeight) {
                CageHook = new GameObject();
                CageHook.transform.position = cageTop.position;

                Rigidbody hookRigidbody = CageHook.AddComponent<Rigidbody>();
                hookRigidbody.isKinematic = true;
                hookRigidbody.useGravity = false;

                // Locking all three linear axes pins the cage to the hook while its rotation stays
                // free.
                ConfigurableJoint hookJoint = CageHook.AddComponent<ConfigurableJoint>();
                hookJoint.xMotion = ConfigurableJointMotion.Locked;
                hookJoint.yMotion = ConfigurableJointMotion.Locked;
                hookJoint.zMotion = ConfigurableJointMotion.Locked;
                hookJoint.connectedBody = rigidbody;

                IsCageAscending = false;
                IsCageHovering = true;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        float dTime = Time.deltaTime;
        // The countdown starts only after ground contact and runs once; with 1.5 it closes the
        // cage 1.5 s after landing, and the check is false from then on.
        if (IsCageGroundTouched && staysOnGroundTime >= 0.0f) {
            staysOnGroundTime -= dTime;
            if (staysOnGroundTime < 0.0f) {
                IsCageClosed.Value = true;
                IsCageAscending = true;
                HoverReferencePosition = transform.position;
            }
        }

        // This timer runs from the first frame rather than from landing, and it is never reset.
        if (!IsCageHovering) {
            forceToHoveringAfterTime -= dTime;
            if (forceToHoveringAfterTime < 0.0f) {
                IsCageHovering = true;
            }
        }
        
        if (IsCageHovering) {
            bool shouldDimnishCage = false;
            // Which lifetime runs is chosen each frame, so both can be partly used; if occupancy
            // changes before the other one expires, fading pauses until it does.
            if (locomotionSuspender.CharactersLocomotionSuspendedCount > 0) {
                fullCageLifeTime -= dTime;
                if (fullCageLifeTime <= 0.0f) {
                    shouldDimnishCage = true;
                }
            } else {
                emptyCageLifeTime -= dTime;
                if (emptyCageLifeTime <= 0.0f) {
                    shouldDimnishCage = true;
                }
            }

            if (shouldDimnishCage) {
                this.CurrentDimnishCageTime -= dTime;
                // Alpha follows the remaining fade time; with dimnishCageTime 1 and 0.25 left,
                // alpha is 0.25.
                float scale = this.CurrentDimnishCageTime / dimnishCageTime;
                if (scale < 0.0f) {
                    scale = 0.0f;
                }

                foreach (Material material in DimnishMaterials) {
                    Color color = material.GetColor(this.colorProperty);
                    color.a = scale;
                    material.SetColor(this.colorProperty, color);
                }

                // Exactly zero is reachable because negative ratios are clamped above.
                if (scale == 0.0f) {
                    ObjectUtils.Destroy(transform);
                }
            }

            // While hovering, the growth step below is skipped.
            return;
        }

        // Zero means growth has finished or was never set up.
        if (CurrentScalingTime == 0.0f) {
            return;
        }

        CurrentScalingTime -= dTime;
        if (CurrentScalingTime < 0.0f) {
            CurrentScalingTime = 0.0f;
        }

        // With scalingTime 2 and 0.5 left, scale is 0.75; clamping to zero above makes the last
        // frame land exactly on 1.
        float currentCageScale = 1.0f - CurrentScalingTime / scalingTime;
        transform.localScale = Vector3.one * currentCageScale;

        if (currentCageScale == 1.0f) {
            // Gravity is only enabled once the cage reaches full size.
            rigidbody.useGravity = true;
        }
	}

    private void IsCageClosed_ValueChanged(object sender, ValueChangedEventArgs<bool> args) {
        cageFloor.SetActive(args.Value);
    }

    void OnCollisionEnter(Collision collisionInfo) {
        // Tests the mask bit for the other object's layer; any layer in
        // cageActivationCollisionMask counts as ground.
        if ((cageActivationCollisionMask.value & (1 << collisionInfo.gameObject.layer)) != 0) {
            IsCageGroundTouched = true;
        }
    }

    void OnDestroy() {
        if (CageHook != null) {
            ObjectUtils.Destroy(CageHook);
        }
        // These are the per-renderer instances created in Awake, which Unity does not free along
        // with the object.
        foreach (Material material in this.DimnishMaterials) {
            Destroy(material);
        }
    }
}
