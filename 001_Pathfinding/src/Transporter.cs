/*
 * Moves a transporter GameObject through landing, docking, takeoff and departure by blending three
 * animation states through an AnimationsController. Floating loops on layer 0, while takeoff and
 * landing clamp on layer 1. Takeoff and Land each install a blender. Update advances the
 * controller and drops a finished blender. After Leave, Update starts takeoff once the transporter
 * is docked and destroys it once the takeoff clip reaches its end. The constructor rejects null
 * arguments and ends in the landed initial state.
 */
using UnityEngine;

public class Transporter : Destroyable, ITransporter
{
    /// <summary>
    /// Each argument is checked just before it is stored. The controller is created only after
    /// Animation has been set.
    /// </summary>
    public Transporter(GameObject transporterObject, Animation animation, AnimationState takeoff, AnimationState landing, AnimationState floating)
    {
        if (transporterObject == null)
        {
            throw new System.ArgumentNullException("transporterObject");
        }
        this.TransporterObject = transporterObject;
        if (animation == null)
        {
            throw new System.ArgumentNullException("animation");
        }
        this.Animation = animation;
        if (takeoff == null)
        {
            throw new System.ArgumentNullException("takeoff");
        }
        this.TakeoffAnim = takeoff;
        if (landing == null)
        {
            throw new System.ArgumentNullException("landing");
        }
        this.LandingAnim = landing;
        if (floating == null)
        {
            throw new System.ArgumentNullException("floating");
        }
        this.FloatingAnim = floating;

        this.AnimationController = new AnimationsController(Animation);

        this.SetInitialState();
    }

    public GameObject GameObject { get { return this.TransporterObject; } }
    private GameObject TransporterObject { get; set; }
    private GameObject OriginObject { get; set; }
    private AnimationState TakeoffAnim { get; set; }
    private AnimationState LandingAnim { get; set; }
    private AnimationState FloatingAnim { get; set; }
    private Animation Animation { get; set; }
    private AnimationsController AnimationController { get; set; }

    /// <summary>
    /// Floating starts at a random point of its loop, so separate instances start out of phase.
    /// Both layer-1 clips start paused at their first frame, landing at full weight and takeoff at
    /// zero, and Land then hands landing to a blender. This also runs again after a clip swap.
    /// </summary>
    public void SetInitialState()
    {
        this.FloatingAnim.wrapMode = WrapMode.Loop;
        this.FloatingAnim.enabled = true;
        this.FloatingAnim.normalizedTime = Random.value;
        this.FloatingAnim.weight = 1.0f;
        this.FloatingAnim.layer = 0;

        this.TakeoffAnim.wrapMode = WrapMode.ClampForever;
        this.TakeoffAnim.enabled = true;
        this.TakeoffAnim.normalizedTime = 0.0f;
        this.TakeoffAnim.weight = 0.0f;
        this.TakeoffAnim.speed = 0.0f;
        this.TakeoffAnim.layer = 1;

        this.LandingAnim.wrapMode = WrapMode.ClampForever;
        this.LandingAnim.enabled = true;
        this.LandingAnim.normalizedTime = 0.0f;
        this.LandingAnim.weight = 1.0f;
        this.LandingAnim.speed = 0.0f;
        this.LandingAnim.layer = 1;

        Land();
    }

    public bool IsTakingoff { get { return (this.TakeoffAnim.time > 0.0f); } }
    public bool IsLanding { get { return (this.LandingAnim.time > 0.0f); } }
    /// <summary>
    /// True once the takeoff clip has played to its end.
    /// </summary>
    public bool IsInSpace { get { return (this.TakeoffAnim.normalizedTime >= 1.0f); } }
    /// <summary>
    /// Only the looping floating layer is weighted at that point. Right after SetInitialState,
    /// landing has weight 1, so this stays false until that weight reaches 0.
    /// </summary>
    public bool IsDocked { get { return (this.TakeoffAnim.weight == 0.0f) && (this.LandingAnim.weight == 0.0f); } }
    /// <summary>
    /// fadeAnimTime matches 1 / fadeAnimSpeed, so a 2-second takeoff clip gives 2.333 seconds.
    /// </summary>
    public float TakeoffDuration { get { return this.TakeoffAnim.length + this.fadeAnimTime; } }
    public float LandingDuration { get { return this.LandingAnim.length + this.fadeAnimTime; } }

    /// <summary>
    /// Set by Leave and never cleared.
    /// </summary>
    private bool isLeaving = false;
    private float fadeAnimTime = 1.0f / 3.0f;
    private const float fadeAnimSpeed = 3.0f;

    /// <summary>
    /// Replaces any current blender, even an unfinished landing one.
    /// </summary>
    public void Takeoff()
    {
        IAnimationControllerBlender fadeInAndPlayAnimControllerBlender = new FadeInAndPlayAnimationControllerBlender(TakeoffAnim, fadeAnimSpeed, fadeAnimSpeed);
        AnimationController.AnimationControllerBlender = fadeInAndPlayAnimControllerBlender;
    }

    public void Land()
    {
        IAnimationControllerBlender playAndFadeOutAnimControllerBlender = new PlayAndFadeOutAnimationControllerBlender(LandingAnim, fadeAnimSpeed, fadeAnimSpeed);
        AnimationController.AnimationControllerBlender = playAndFadeOutAnimControllerBlender;
    }

    /// <summary>
    /// Only flags the request; takeoff and destruction follow in later Update calls.
    /// </summary>
    public void Leave()
    {
        this.isLeaving = true;
    }

    /// <summary>
    /// One origin object is reused across calls. The transporter is parented to it at zero local
    /// offset and rotation, so it sits exactly on the given transform.
    /// </summary>
    public void GenerateOriginTransform(Transform transform)
    {
        if (OriginObject == null)
        {
            OriginObject = new GameObject("TransporterOrigin");
        }
        OriginObject.transform.position = transform.position;
        OriginObject.transform.rotation = transform.rotation;
        TransporterObject.transform.parent = OriginObject.transform;
        TransporterObject.transform.localPosition = Vector3.zero;
        TransporterObject.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Swaps both layer-1 clips and reads the new states by clip name. It then rebuilds the
    /// controller and reapplies the initial state, which starts a landing again.
    /// </summary>
    public void SetTakeoffAndLandingAnimation(AnimationClip takeoffAnimClip, AnimationClip landingAnimClip)
    {
        string takeoffName = takeoffAnimClip.name;
        Animation.RemoveClip(TakeoffAnim.name);
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(Animation, takeoffAnimClip);
        TakeoffAnim = Animation[takeoffName];

        string landingName = landingAnimClip.name;
        Animation.RemoveClip(LandingAnim.name);
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(Animation, landingAnimClip);
        LandingAnim = Animation[landingName];

        AnimationController = new AnimationsController(Animation);

        SetInitialState();
    }

    protected override void OnDestroy()
    {
        if (TransporterObject != null)
        {
            ObjectUtils.Destroy(TransporterObject);
        }

        // Unity's bool conversion skips an origin that was never created or has already been
        // destroyed.
        if (OriginObject)
        {
            GameObject.Destroy(OriginObject);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// The blender is dropped only after the controller has updated it and it reports done. When
    /// leaving, IsInSpace is checked first, and the method returns right after Destroy. While
    /// docked, takeoff is started instead.
    /// </summary>
    public void Update(float dTime)
    {
        AnimationController.Update(dTime);
        IAnimationControllerBlender blender = AnimationController.AnimationControllerBlender;
        if (blender != null)
        {
            if (blender.IsDone)
            {
                AnimationController.AnimationControllerBlender = null;
            }
        }
        if (isLeaving)
        {
            if (IsInSpace)
            {
                Destroy();
                return;
            }
            if(IsDocked)
            {
                Takeoff();
            }
        }
    }
}
