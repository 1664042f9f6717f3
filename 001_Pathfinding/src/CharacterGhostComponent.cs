/*
 * Plays a fading ghost of a character: the ghost clip is prepared frozen, and once
 * timeBeforeAnimating elapses it starts, plays the ghost sound, and sets each material's color
 * alpha to one minus the clip's normalized time, destroying the object when the clip finishes.
 * SetDataFromCharacter copies the character's scale, growth pose and velocities onto the ghost.
 */
using UnityEngine;

public class CharacterGhostComponent : MonoBehaviour {
    public Animation animationRoot;
    public AnimationClip ghostClip;
    public AnimationClip growthClip;

    public Renderer rendererObject;
    public string colorPropertyName = "_Color";

    public float timeBeforeAnimating;
    public SoundInfoData ghostSound;

    private AnimationState GhostAnimation { get; set; }

    private AnimationState GrowthAnimation { get; set; }

    private bool isAnimating;


    private void Awake() {

        if(this.animationRoot == null) {
            this.animationRoot = this.animation;
        }

        if(this.ghostClip == null) {
            throw new System.NullReferenceException("ghostClip");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.animationRoot, this.ghostClip);
        this.GhostAnimation = this.animationRoot[this.ghostClip.name];
        // ClampForever holds the last pose while the destroy check in Update waits for normalized
        // time to reach 1.
        this.GhostAnimation.wrapMode = WrapMode.ClampForever;
        this.GhostAnimation.weight = 1.0f;
        // Speed zero holds the clip at its start until the delay in Update runs out.
        this.GhostAnimation.speed = 0.0f;
        this.GhostAnimation.enabled = true;

        if(this.growthClip != null) {
            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.animationRoot, this.growthClip);
            this.GrowthAnimation = this.animationRoot[this.growthClip.name];
            this.GrowthAnimation.weight = 1.0f;
            this.GrowthAnimation.speed = 0.0f;
            // Additive blending layers the growth pose over the ghost clip; at speed zero the pose
            // changes only through normalizedTime in SetScaleAndGrowthState.
            this.GrowthAnimation.blendMode = AnimationBlendMode.Additive;
            this.GrowthAnimation.enabled = true;
        }
    }

    public void SetDataFromCharacter(ICharacter character) {
        var animalModel = character.CharacterModel;
        this.SetScaleAndGrowthState(animalModel.GetGrowthScale(), animalModel.GetGrowthRatio());

        var characterBody = character.CharacterModel.CharacterCollider.rigidbody;

        // Velocities are applied as instant velocity changes, so the ghost continues the
        // character's motion regardless of its own mass.
        if(this.rigidbody != null) {
            this.rigidbody.AddForce(characterBody.velocity, ForceMode.VelocityChange);
            this.rigidbody.AddTorque(characterBody.angularVelocity, ForceMode.VelocityChange);
        }
    }

    public void SetScaleAndGrowthState(float scale, float growthState) {
        this.gameObject.transform.localScale = Vector3.one * scale;

        if(this.GrowthAnimation != null) {
            // growthState is used as normalized clip time, e.g. 0.5 poses the growth clip halfway.
            this.GrowthAnimation.normalizedTime = growthState;
        }
    }

    private void Update() {
        if(Time.deltaTime == 0)
            return;

        var deltaTime = Time.deltaTime;

        if(!isAnimating) {
            this.timeBeforeAnimating -= deltaTime;
            if(this.timeBeforeAnimating <= 0) {
                this.isAnimating = true;
                this.GhostAnimation.speed = 1.0f;
                PlayGhostSound();
            }
        }

        if(isAnimating) {
            var animationTime = this.GhostAnimation.normalizedTime;

            if(rendererObject != null) {
                foreach(var material in rendererObject.materials) {
                    if(material.HasProperty(this.colorPropertyName)) {
                        var color = material.GetColor(this.colorPropertyName);
                        // Alpha tracks clip progress: at normalized time 0.25 alpha becomes 0.75,
                        // reaching 0 when the clip ends.
                        color.a = 1.0f - animationTime;
                        material.SetColor(this.colorPropertyName, color);
                    }
                }
            }

            if(animationTime >= 1.0f) {
                ObjectUtils.Destroy(this.gameObject);
            }
        }
    }

    private void PlayGhostSound() {
        if(ghostSound.soundName != SoundName._none) {
            var soundWrapper = new SoundInfo(ghostSound, true);
            soundWrapper.Position = new Vector3Transform(this.transform);
            GameRoot.Instance.SoundManager.PlaySound(soundWrapper);
        }
    }

    private void OnDestroy() {
        if(rendererObject != null) {
            // Renderer.materials returns instantiated copies owned by this renderer, so they are
            // destroyed along with the object.
            for(int i = rendererObject.materials.Length - 1; i >= 0; i--) {
                Destroy(rendererObject.materials[i]);
            }
        }
    }
}
