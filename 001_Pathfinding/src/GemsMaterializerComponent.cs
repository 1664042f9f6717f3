/*
 * A dispenser that spends one stored gem each time the collider listener reports an action. In
 * return it plays a single coroutine sequence: push the button animation, show a materialization
 * effect, launch a gem prefab, then play the animation backward. SequenceInProgress blocks a
 * second sequence and also stops gems from being charged while one runs. Awake checks every
 * reference the sequence uses before any event can arrive.
 */
using System;
using System.Collections;
using UnityEngine;

public class GemsMaterializerComponent : MonoBehaviour {
	public PerformActionOnColliderListenerComponent performActionOnColliderListener;
	public Animation targetAnimation;
	public AnimationClip buttonPushClip;

	public Transform spawnGemPoint;
	public GameObject gemPrefab;
	public Vector3 gemInitialVelocity = Vector3.up;
	public float angle;

	public GameObject materializationEffectPrefab;
	public float materializationDuration = 1f;

	private AnimationState ButtonPushAnim { get; set; }

	private bool SequenceInProgress { get; set; }

	void Awake() {
		if(this.targetAnimation == null)
			throw new NullReferenceException("targetAnimation");
		if(this.buttonPushClip == null)
			throw new NullReferenceException("buttonPushClip");

		this.targetAnimation.AddAnimationClipWhenDifferentOrMissing(this.buttonPushClip);
		this.ButtonPushAnim = this.targetAnimation[this.buttonPushClip.name];
		// ClampForever holds the clip on its last frame, so normalizedTime can reach 1 and stay
		// there for the wait loops.
		this.ButtonPushAnim.wrapMode = WrapMode.ClampForever;

		if(this.performActionOnColliderListener == null)
			throw new NullReferenceException("performActionOnColliderListener");
		this.performActionOnColliderListener.ActionPerformed += this.PerformActionOnColliderListener_ActionPerformed;

		if(this.spawnGemPoint == null)
			throw new NullReferenceException("spawnGemPoint");
		if(this.gemPrefab == null)
			throw new NullReferenceException("gemPrefab");

		Rigidbody rb = this.gemPrefab.GetComponent<Rigidbody>();
		// ThrowGem launches the gem with AddForce, which needs a non-kinematic rigidbody, so a bad
		// prefab fails early here.
		if(rb == null || rb.isKinematic)
			throw new GameException("No Rigidbody on gem prefab or rigidbody isKinematic");

		if(this.materializationEffectPrefab == null)
			throw new NullReferenceException("materializationEffectPrefab");
	}

	void PerformActionOnColliderListener_ActionPerformed(object sender, PerformActionOnColliderListenerComponent.PerformActionOnColliderListenerEventArgs args) {
		IGemsStorageManager gemsStorage = GameRoot.Instance.ResourcesManager.GemsStorageManager;
		// The amount is checked before Sub, so storage never drops below zero and no gem is spent
		// during a running sequence.
		if(!SequenceInProgress && gemsStorage.CurrentAmmount.Value > 0) {
			gemsStorage.Sub(1);
			StartThrowingProcess();
		}
	}

	void StartThrowingProcess() {
		if(this.SequenceInProgress)
			return;

		StartCoroutine(this.ThrowingSequence());
	}

	IEnumerator ThrowingSequence() {
		SequenceInProgress = true;

		//rozpocznij animacje przycisku
		IEnumerator pushButonCycle = this.PushButton();
		// Each step's enumerator is advanced by hand and its yields are passed on, so the steps
		// run one after another inside one coroutine.
		while(pushButonCycle.MoveNext())
			yield return pushButonCycle.Current;

		//wyswietl efekt materializacji
		IEnumerator materializationEffectCycle = MaterializationEffect();
		while(materializationEffectCycle.MoveNext())
			yield return materializationEffectCycle.Current;

		//wystrzel kamien
		IEnumerator throwGemCycle = ThrowGem();
		while(throwGemCycle.MoveNext())
			yield return throwGemCycle.Current;

		//cofnij animacje przycisku
		IEnumerator pullButtonCycle = PullButton();
		while(pullButtonCycle.MoveNext())
			yield return pullButtonCycle.Current;

		SequenceInProgress = false;
	}

	IEnumerator PushButton() {
		this.ButtonPushAnim.time = 0f;
		this.ButtonPushAnim.weight = 1f;
		this.ButtonPushAnim.speed = 1f;
		this.ButtonPushAnim.enabled = true;

		// Yields once per frame until the clip reaches its end.
		while(this.ButtonPushAnim.normalizedTime < 1f)
			yield return true;
	}

	IEnumerator MaterializationEffect() {
		Instantiate(this.materializationEffectPrefab, this.spawnGemPoint.position, this.spawnGemPoint.rotation);

		// The sequence waits only for materializationDuration. The spawned effect is not tracked.
		yield return new WaitForSeconds(this.materializationDuration);
	}

	IEnumerator ThrowGem() {
		GameObject go = Instantiate(this.gemPrefab, this.spawnGemPoint.position, Quaternion.identity) as GameObject;

		// The launch vector comes from MathUtils.RandomVector using gemInitialVelocity and angle.
		// VelocityChange applies it as a velocity, regardless of the gem's mass.
		Vector3 initialVelocity = MathUtils.RandomVector(this.gemInitialVelocity, this.angle);
		go.rigidbody.AddForce(initialVelocity, ForceMode.VelocityChange);

		yield break;
	}

	IEnumerator PullButton() {
		// Starting at the end with speed -1 plays the clip backward toward 0.
		this.ButtonPushAnim.normalizedTime = 1f;
		this.ButtonPushAnim.speed = -1f;

		while(this.ButtonPushAnim.normalizedTime > 0f)
			yield return true;

		// Disabling the state removes its influence once the rewind is complete.
		this.ButtonPushAnim.enabled = false;
	}
}
