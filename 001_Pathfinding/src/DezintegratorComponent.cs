/*
 * Spends stored energy while working to fade out and then destroy a stack of objects in order over
 * a fixed time. Awake creates the value objects, copies the effect material and hooks the progress
 * event. Start fills the storage, reads each element's start colour, and sets up an accumulation
 * animation whose pose follows the energy fraction instead of playing. Each Update while working
 * draws energy at the current element's rate, advances the time, and sets the progress; the change
 * event then destroys the finished elements and partly fades the current one. Low energy toggles a
 * warning object, and empty storage stops the work.
 */
using System;
using UnityEngine;

public class DezintegratorComponent : BaseDestroyableMonoBehaviour {
	/// <summary>
	/// The array order is the order in which elements are destroyed.
	/// </summary>
	public DesintegrationElement[] dezintgrationStack;
	public float timeToDezintegrateStack = 10.0f;
	public Animation energyAccumulationAnimationModel;
	public AnimationClip energyAccumulationAnimationClip;
	public int accumulatorSize = 100;
	public float initialAccumulationRate = 0.5f;
	public AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0.0f, 1.0f, 1.0f, 0.0f);
	public bool initialIsWorking;

	public Shader disintegrationShader;

	public Material disintegrationEffectMaterialPrefab;
	public float closeToOutOfEnergyEnergyRatio = 0.05f;
	public GameObject activateWhenCloseToOutOfEnergy;
	public GameObject activateOnOutOfEnergy;
	private ValueObject<bool> isWorking;

	[Serializable]
	public class DesintegrationElement {


		public GameObject obj;
		public GameObject activateWhenDesintegrated;
		public string colorPropertyName = "_Color";
		public Color endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		public Color StartColor {get;set;}
		public float energyUssagePerSecond = 1.0f;

		/// <summary>
		/// A default start colour that Start replaces when the renderer's shared material has the
		/// colour property.
		/// </summary>
		public DesintegrationElement() {
			StartColor = new Color(endColor.r, endColor.g, endColor.g, 1.0f);
		}
	}
	
	public IValueObject<bool> IsWorking {
		get 
		{
			return isWorking;
		}
	}


	private AnimationState EnergyAccumulationAnimationState {
		get;set;
	}

	private IValueObject<bool> CloseToOutOfEnergy {
		get;
		set;
	}

	private EnergyStorage EnergyStorage {
		get;
		set;
	}

	private float CurrentEnergyUssagePerSecond {
		get;
		set;
	}

	private SimpleProgress DezintegrationProgress {
		get;
		set;
	}

	private float CurrentTime {
		get;
		set;
	}

	/// <summary>
	/// One copy that all elements share. It is added as an extra material and its alpha follows the
	/// element being faded; OnDestroyInDestroyable destroys it.
	/// </summary>
	private Material disintegrationEffectMaterial;


	private void Awake() {
		isWorking = new ValueObject<bool>(this, false);
		CloseToOutOfEnergy = new ValueObject<bool>(this, false);
		CloseToOutOfEnergy.ValueChanged += CloseToOutOfEnergy_ValueChanged;
		CurrentEnergyUssagePerSecond = 0.0f;

		if(energyAccumulationAnimationModel == null) {
			throw new NullReferenceException("energyAccumulationAnimationModel");
		}
		if(energyAccumulationAnimationClip == null) {
			throw new NullReferenceException("energyAccumulationAnimationClip");
		}
		if(disintegrationShader == null) {
			throw new NullReferenceException("disintegrationShader");
		}
		if(disintegrationEffectMaterialPrefab == null) {
			throw new NullReferenceException("disintegrationEffectMaterial");
		}
		disintegrationEffectMaterial = new Material(disintegrationEffectMaterialPrefab);

		DezintegrationProgress = new SimpleProgress ();
		DezintegrationProgress.ProgressValue = 0.0f;
		DezintegrationProgress.ProgressValueChanged += DezintegrationProgress_ProgressValueChanged;
	}

	private void Start() {
		this.EnergyStorage = new EnergyStorage (this, accumulatorSize);
		// For example, 100 * 0.5 puts 50 units in the storage at start.
		this.EnergyStorage.CurrentValue = accumulatorSize * initialAccumulationRate;
		isWorking.Value = initialIsWorking;

		foreach(var dezElement in dezintgrationStack) {
			if(dezElement.obj == null) {
				throw new NullReferenceException("some elements on stack has null 'obj'");
			}
			Renderer render = dezElement.obj.GetComponent<Renderer>();
			if(render == null) {
				continue;
			}
			if(render.sharedMaterial.HasProperty(dezElement.colorPropertyName) == true) {
				dezElement.StartColor = render.sharedMaterial.GetColor(dezElement.colorPropertyName);
			}
		}

		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(energyAccumulationAnimationModel, energyAccumulationAnimationClip);
		EnergyAccumulationAnimationState = energyAccumulationAnimationModel[energyAccumulationAnimationClip.name];
		EnergyAccumulationAnimationState.weight = 1.0f;
		// Speed 0 stops the clip from playing; UpdateEnergyStorageAnimation sets normalizedTime,
		// and ClampForever holds the pose at the ends.
		EnergyAccumulationAnimationState.speed = 0.0f;
		EnergyAccumulationAnimationState.enabled = true;
		EnergyAccumulationAnimationState.wrapMode = WrapMode.ClampForever;
		UpdateEnergyStorageAnimation();

		// Applies progress 0 so that the first element's energy rate is set before the first
		// Update.
		UpdateDezintegration();
	}


	protected override void OnDestroyInDestroyable() {
		base.OnDestroyInDestroyable();
		Destroy(disintegrationEffectMaterial);
		Destroy(this);
	}

	void CloseToOutOfEnergy_ValueChanged (object sender, ValueChangedEventArgs<bool> args)
	{
		if(activateWhenCloseToOutOfEnergy != null) {
			activateWhenCloseToOutOfEnergy.SetActive(args.Value);
		}
	}

	private void Update() {
		if(!IsWorking.Value) {
			return;
		}
		float dt = Time.deltaTime;
		if(dt == 0.0f) {
			return;
		}


		// With dt 0.02 and a rate of 1, this asks for 0.02 units. If the storage returns less, the
		// work stops.
		float energyToUssage = dt * CurrentEnergyUssagePerSecond;
		float energyUssaged = EnergyStorage.GetEnergy(energyToUssage);
		if(energyUssaged < energyToUssage) {
			isWorking.SetByPassReadOnly(false);
		}
		UpdateEnergyStorageAnimation();

		CurrentTime += dt;
		// The time only advances while working and dt is non-zero. With 10 s to go through the
		// stack, 6 s gives progress 0.6.
		float dezintegrationProgress = Mathf.Clamp01(CurrentTime / timeToDezintegrateStack);

		DezintegrationProgress.ProgressValue = dezintegrationProgress;

		// For example, 5 of 100 gives 0.05, which is at or below the default 0.05 and so counts as
		// close to empty.
		CloseToOutOfEnergy.Value = (EnergyStorage.CurrentValue / EnergyStorage.MaxStorage) <= closeToOutOfEnergyEnergyRatio;
		if(EnergyStorage.IsEmpty) {

			isWorking.Value = false;
			if(activateOnOutOfEnergy != null) {
				activateOnOutOfEnergy.SetActive(true);
			}
		}


	}


	private void UpdateEnergyStorageAnimation() {
		EnergyAccumulationAnimationState.normalizedTime = EnergyStorage.CurrentValue / EnergyStorage.MaxStorage;
	}

	private void DezintegrationProgress_ProgressValueChanged (object sender, ValueChangedEventArgs<float> args)
	{
		UpdateDezintegration();
	}

	private void UpdateDezintegration() {
		// With 4 elements and progress 0.6: 2.4 gives 2 elements fully done, which are destroyed,
		// and element 2 fades at 0.4 and sets the energy rate. At progress 1 every element is
		// destroyed and the rate stays as it was.
		int elementsToFadeWithFullEffect = (int)(dezintgrationStack.Length * DezintegrationProgress.ProgressValue);
		for(int i = 0; i < elementsToFadeWithFullEffect; i++) {
			SetElementDezintegrationProgress(dezintgrationStack[i], 1.0f);
		}

		//if is not complete
		if(elementsToFadeWithFullEffect < dezintgrationStack.Length) {
			float elementToFadeProgress = DezintegrationProgress.ProgressValue * dezintgrationStack.Length 
					- elementsToFadeWithFullEffect;
			
			SetElementDezintegrationProgress(dezintgrationStack[elementsToFadeWithFullEffect], elementToFadeProgress);
			CurrentEnergyUssagePerSecond = dezintgrationStack[elementsToFadeWithFullEffect].energyUssagePerSecond;
		}


	}

	private void SetElementDezintegrationProgress(DesintegrationElement element, float progress) {
		if(element.obj == null) {
			return;
		}
		// Setting obj to null makes later calls for this element return at once.
		if(progress >= 1.0f) {
			ObjectUtils.Destroy(element.obj);
			element.obj = null;
			if(element.activateWhenDesintegrated != null) {
				element.activateWhenDesintegrated.SetActive(true);
			}
			return;
		}
		Renderer render = element.obj.GetComponent<Renderer>();
		// Like Start, an element without a renderer is not faded.
		if(render == null) {
			return;
		}
		// The renderer's own copy; from here on its sharedMaterial is that copy too, so other
		// renderers and the asset are left as they were.
		Material mat = render.material;
		if(mat.shader != disintegrationShader) {
			mat.shader = disintegrationShader;
		}

		// The default curve runs from 1 to 0. With colorMod 0.25 the colour is 25% StartColor and
		// 75% endColor.
		float colorMod = fadeCurve.Evaluate(progress);
		if(render.sharedMaterial.HasProperty(element.colorPropertyName)) {
			Color targetColor = element.StartColor * colorMod + element.endColor * (1.0f - colorMod);
			render.sharedMaterial.SetColor(element.colorPropertyName, targetColor);
		}

		// The effect material is added only while the renderer has exactly one material, so
		// repeated calls do not add it again.
		if(render.sharedMaterials.Length == 1) {
			render.sharedMaterials = render.sharedMaterials.PushLast(disintegrationEffectMaterial);
		}

		Color effectColor = disintegrationEffectMaterial.color;
		effectColor.a = colorMod;
		disintegrationEffectMaterial.color = effectColor;

	}



}
