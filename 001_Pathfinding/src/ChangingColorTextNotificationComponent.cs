/*
 * Fades a TextMesh's material color between onHideColor and onShowColor to meet the
 * ShowHideComponent show and hide contract. Show and Hide only record a new target, take the
 * current visibility as the start point and reset the elapsed time. Update then moves visibility
 * from start to target along a smoothstep over fadeInTime or fadeOutTime and writes the blended
 * color each frame. Awake applies the initial visibility at once through SetVisibility, and
 * OnDestroy destroys the material taken from the renderer in Awake.
 */
using UnityEngine;

public class ChangingColorTextNotificationComponent : ShowHideComponent {
    public TextMesh textMesh;
    public float fadeInTime = 1.0f;
    public float fadeOutTime = 1.0f;
    public bool initialVisibility;
    public Color onShowColor;
    public Color onHideColor;

    /// <summary>
    /// Length in seconds of the fade in progress; currentFadeTime counts the seconds elapsed in it.
    /// </summary>
    private float fadeTime;
    private float currentFadeTime;

    private float StartVisibility { get; set; }
    private float TargetVisibility { get; set; }
    /// <summary>
    /// 0 gives onHideColor and 1 gives onShowColor; values in between blend the two.
    /// </summary>
    private float Visibility { get; set; }
    private Material Material { get; set; }

    public string Text {
        get {
            return this.textMesh.text;
        }
        set {
            this.textMesh.text = value;
        }
    }

    void Awake() {
        if (this.textMesh == null) {
            throw new System.NullReferenceException("textMesh");
        }
        this.Material = this.textMesh.renderer.material;
        this.SetVisibility(this.initialVisibility);
    }

    void Update() {
        // Smoothstep returns exactly the target at percentage 1, so this equality check ends the
        // fade.
        if (this.Visibility == this.TargetVisibility) {
            return;
        }

        this.currentFadeTime += Time.deltaTime;
        // Example from 0 to 1 with fadeTime 1: after 0.25 s the smoothstep gives 0.156, and after
        // 0.5 s it gives 0.5. A fadeTime of 0 reaches the target on the first frame with a
        // positive deltaTime.
        float aPercentage = Mathf.Clamp01(this.currentFadeTime / this.fadeTime);
        this.Visibility = Mathf.SmoothStep(this.StartVisibility, this.TargetVisibility, aPercentage);

        Color aColor = Color.Lerp(this.onHideColor, this.onShowColor, this.Visibility);
        this.Material.color = aColor;
    }

    void SetVisibility(bool visibility) {
        float aTargetVisibility = (visibility == true) ? 1 : 0;
        this.TargetVisibility = aTargetVisibility;
        // Visibility is set equal to the target, so Update has nothing to animate and the color
        // below applies at once.
        this.Visibility = aTargetVisibility;
        this.StartVisibility = 1.0f - this.TargetVisibility;
        this.fadeTime = visibility ? this.fadeInTime : this.fadeOutTime;
        this.currentFadeTime = this.fadeTime;
        Color aColor = Color.Lerp(this.onHideColor, this.onShowColor, this.Visibility);
        this.textMesh.renderer.material.color = aColor;
    }

    public override bool IsFullyShown {
        get {
            // Both values are checked, so a fade toward hidden that has only just started from 1
            // no longer counts as fully shown.
            return this.Visibility >= 1.0f && this.TargetVisibility >= 1.0f;
        }
    }

    public override bool IsFullyHidden {
        get {
            return this.Visibility <= 0.0f && this.TargetVisibility <= 0.0f;
        }
    }

    public override void Show() {
        // This return keeps repeated calls from restarting the fade. Because the fade starts from
        // the current Visibility, a reversal mid-fade continues from that point. For example, Hide
        // called at 0.7 fades from 0.7 to 0 over the whole fadeOutTime.
        if (this.TargetVisibility == 1.0f) {
            return;
        }
        this.TargetVisibility = 1.0f;
        this.StartVisibility = this.Visibility;
        this.fadeTime = this.fadeInTime;
        this.currentFadeTime = 0.0f;
    }

    public override void Hide() {
        if (this.TargetVisibility == 0.0f) {
            return;
        }
        this.TargetVisibility = 0.0f;
        this.StartVisibility = this.Visibility;
        this.fadeTime = this.fadeOutTime;
        this.currentFadeTime = 0.0f;
    }

    void OnDestroy() {
        Destroy(this.Material);
    }
}
