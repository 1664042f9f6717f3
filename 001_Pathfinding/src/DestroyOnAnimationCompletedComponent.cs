/*
 * Destroys its game object as soon as the observed Animation is no longer playing. When none is
 * assigned, it uses the Animation on this object.
 */
using UnityEngine;

public class DestroyOnAnimationCompletedComponent : MonoBehaviour {
    public Animation observedAnimation;

    private void Awake() {
        if (observedAnimation == null) {
            observedAnimation = animation;
        }
        if (observedAnimation == null) {
            throw new GameException("observedAnimation is null and no Animation on current object");
        }
    }

    private void Update() {
        // If the animation is not playing on the first Update, the object is destroyed on that
        // frame.
        if(!observedAnimation.isPlaying) {
            gameObject.Destroy();
        }
    }
}
