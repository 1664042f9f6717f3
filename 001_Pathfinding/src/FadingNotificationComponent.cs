/*
 * Fades a renderer's material in and out by easing a visibility value between 0 and 1 with
 * SmoothStep, then multiplying the color's alpha by it. Awake takes the renderer's own material
 * instance, stores its starting color and snaps straight to the initial visibility. Show and Hide
 * only set a new target, start point and duration. LateUpdate then advances the fade each frame.
 * With colorSetByAnimation on, the color is read back from the material every frame, so an
 * animation can drive it while the fade scales its alpha.
 */
using UnityEngine;

public class FadingNotificationComponent : ShowHideComponent
{
	private float StartVisibility { get; set; }
	private float TargetVisibility { get; set; }
	private float Visibility { get; set; }

	public Transform modelObject;

	public float fadeInTime = 1f;
	public float fadeOutTime = 1f;
	public string colorPropertyName = "_TintColor";
	public bool colorSetByAnimation = false;
	public bool initialVisibility = false;

	private Material notificationMaterial;

	private float fadeTime;
	private float currentFadeTime;
	private Color baseColor;

	private void Awake()
	{
		if (modelObject == null)
			modelObject = transform;

		if (modelObject.renderer == null)
			throw new MissingComponentException("renderer");

		notificationMaterial = modelObject.renderer.material;

		if (notificationMaterial == null)
			throw new MissingComponentException("material");

		baseColor = notificationMaterial.GetColor(colorPropertyName);

		SetVisibility(initialVisibility);
	}

	private void LateUpdate()
	{
		if (Time.deltaTime == 0)
			return;
		// Once the target is reached there is nothing to update, unless an animation keeps
		// rewriting the color and the alpha must be applied again.
		if (!colorSetByAnimation && Visibility == TargetVisibility)
			return;

		currentFadeTime += Time.deltaTime;

		// With fadeTime 1 and 0.25 s elapsed, t is 0.25; a zero fadeTime gives an infinite ratio,
		// which clamps to 1 and ends the fade at once.
		var t = Mathf.Clamp01(currentFadeTime / fadeTime);
		Visibility = Mathf.SmoothStep(StartVisibility, TargetVisibility, t);

		var resultColor = colorSetByAnimation ? notificationMaterial.GetColor(colorPropertyName) : baseColor;

		resultColor.a *= Visibility;

		notificationMaterial.SetColor(colorPropertyName, resultColor);
	}


	private void SetVisibility(bool visibility)
	{
		float visibilityValue = visibility ? 1 : 0;
		TargetVisibility = visibilityValue;
		Visibility = visibilityValue;
		// Elapsed time equals the duration, so the fade counts as already finished and t stays 1.
		StartVisibility = 1f - TargetVisibility;
		fadeTime = visibility ? fadeInTime : fadeOutTime;
		currentFadeTime = fadeTime;

		var resultColor = colorSetByAnimation ? notificationMaterial.GetColor(colorPropertyName) : baseColor;

		resultColor.a *= Visibility;

		notificationMaterial.SetColor(colorPropertyName, resultColor);
	}

	public override bool IsFullyShown
	{
		get
		{
			// While fading out from full, Visibility is still 1 but this returns false.
			return Visibility >= 1f && TargetVisibility >= 1f;
		}
	}

	public override bool IsFullyHidden
	{
		get
		{
			return Visibility <= 0f && TargetVisibility <= 0f;
		}
	}

	public override void Show()
	{
		if (TargetVisibility == 1f)
			return;

		TargetVisibility = 1;
		// Starting from the current value lets a reversal mid-fade continue without a jump.
		StartVisibility = Visibility;
		fadeTime = fadeInTime;
		currentFadeTime = 0f;
	}

	public override void Hide()
	{
		if (TargetVisibility == 0f)
			return;

		TargetVisibility = 0;
		StartVisibility = Visibility;
		fadeTime = fadeOutTime;
		currentFadeTime = 0f;
	}

	void OnDestroy()
	{
		// The material from renderer.material is a per-object copy, so it has to be destroyed
		// here.
		Destroy(notificationMaterial);
	}
}
