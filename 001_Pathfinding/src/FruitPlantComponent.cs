/*
 * Grows a plant, then bears and releases fruit. Each Update ages the plant by deltaTime times
 * FertilityRatio. Below maxAge it drives the paused growth clip from age and drops any hanging
 * fruit. At maxAge it advances per-socket fruit timers, spawning and growing fruit on sockets
 * found in Awake. FixedUpdate releases ready fruit: it detaches them from their links, or in
 * Explosion mode it spawns fresh fruit with a velocity and resets the plant's age. Spell target
 * components route Degenerate, Growth and Burn back here, and an optional proxy model replaces the
 * animated model while the plant counts as adult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FruitPlantComponent : BaseDestroyableMonoBehaviour, IBurnSpellTarget, IDegenerateTarget, IGrowthSpellTarget
{
	public	float	maxAge						= 10f;
	public	GameObject	rootObject;
	public	GameObject	modelObject;
	public	GameObject	proxyWhenAdult;
	public	bool	setProxyWhenFruitsGrown;
	public	bool	allowGrowth					= true;
	public	bool	allowDegenerate				= true;
	public	float	initialAgeRatio				= 0.1f;
	public	AnimationClip	pose;
	public	AnimationClip	growth;
	public	AnimationClip	idle;
	public	AnimationClip	release;
	public	GameObject	fruit;
	public	LinkType	linkType;
	public	ReleaseMode	releaseMode;
	public	bool	simultaneousFruitsGrowth;
	public	float	degenerateNoReturnAgeRatio	= 0.1f;
	public	float	fruitGrowTime				= 5f;
	public	float	minGrowthOnRelease			= 0.2f;
	public	float	newFruitGrowMinPause;
	public	float	newFruitGrowMaxPause		= 10f;
	public	float	releaseVelocityBoost		= 5f;
	public	float	releaseFruitAnimationTime	= 1f;
	public	float	releaseAnimationSpeed		= 1f;
	public	float	explosionAngle				= 90f;
	public	int	fruitsCountOnExplode		= 1;
	public	Vector3	explosionOffset				= Vector3.zero;
	public	bool	destroyOnFruition			= true;
	public	GameObject	spawnedOnExplode;
	public	float	weightBlendingSpeed			= 3f;

	/// <summary>
	/// Seconds left until the next explosion, set to a positive random value between
	/// newFruitGrowMinPause and newFruitGrowMaxPause.
	/// </summary>
	private	float						explosionTime;
	private	bool						fruitsReleased;
	private	float						currentAge;

	public	AnimationState				poseAnim;
	public	AnimationState				growthAnim;
	public	AnimationState				idleAnim;
	public	AnimationState				releaseAnim;

	private	IRigidbodyLink[]			fruitSocketLinks;
	private	ICollectibleObject[]		fruitObjects;
	/// <summary>
	/// Per-socket fruit clock. A negative value is the pause before a fruit appears, values above
	/// zero are growth time, and reaching fruitGrowTime marks the fruit ready.
	/// </summary>
	private	float[]						fruitGrowthTimes;
	private	bool[]						fruitReadyToRelease;
	/// <summary>
	/// Counts the true entries in fruitReadyToRelease. UpdateAdult and ReleaseLinkAt keep the two
	/// in step.
	/// </summary>
	private	int							fruitsToReleaseCount;
	/// <summary>
	/// Number of sockets currently holding a spawned fruit.
	/// </summary>
	private	int							hangingFruitsCount;


	/// <summary>
	/// While set, the CurrentAge setter drops every write; direct writes to currentAge still go
	/// through. Nothing in this class clears it.
	/// </summary>
	private	bool							IsAgeLocked { get;set; }

	public	Transform						soundSource;
	public	SoundInfoData					releaseSoundInfoData;



	public	float							CurrentAge {
		get {
			return currentAge;
		}
		set {
			if(IsAgeLocked)
				return;

			// Capped at maxAge but not floored, so Degenerate can briefly push it below zero.
			currentAge	= Mathf.Min(value, maxAge);
		}
	}

	public	float							AgeRate {
		get {
			return CurrentAge/maxAge;
		}
	}

	public	bool							HasHangingFruits {
		get {
			return hangingFruitsCount > 0;
		}
	}

	public	bool							IsTreeAdult {
		get {
			return CurrentAge >= maxAge;
		}
	}



	private	IVector3						SoundSourcePosition { get;set; }
	public	SoundInfo						ReleaseSoundInfo { get;protected set; }

	private	GameObject					RootGameObject { get;set; }
	private	GameObject					ModelObjectGameObject { get;set; }
	private	Transform					ModelObjectTransform { get;set; }
	private	Animation					ModelObjectAnimation { get;set; }
	private	GameObject					ProxyObjectGameObject { get;set; }
	private	bool						ProxyObjectEnabled { get;set; }

	private	AnimationState[]				blendAnimCollection;



	/// <summary>
	/// Scales the time each Update feeds to aging and to the fruit timers. Awake sets it to 1, and
	/// a value of 0 freezes both.
	/// </summary>
	public	float							FertilityRatio { get;set; }
	private	bool							releasing;



	private	void Awake()
	{
		FertilityRatio		= 1f;
		// The defaults give 10 * 0.1 = age 1.
		currentAge			= maxAge*initialAgeRatio;

		if(rootObject == null)
			rootObject		= gameObject;

		RootGameObject		= rootObject;

		DestroyableObjectComponent.AddToTarget(RootGameObject, this);

		if(modelObject == null)
			modelObject		= gameObject;

		ModelObjectGameObject	= modelObject.gameObject;
		ModelObjectTransform	= modelObject.transform;
		ModelObjectAnimation	= modelObject.animation;

		if (soundSource == null)
			SoundSourcePosition = new Vector3Transform(ModelObjectTransform);
		else
			SoundSourcePosition = new Vector3Transform(soundSource);

		// The growth clip gets speed 0, so it never plays on its own. Its normalizedTime is set
		// from age: age 1 of 10 poses it at 0.1.
		AnimationUtils.AddAnimationClipWhenDifferent(ModelObjectAnimation, growth);
		growthAnim											= ModelObjectAnimation[growth.name];
		growthAnim.wrapMode									= WrapMode.ClampForever;
		growthAnim.enabled									= true;
		growthAnim.speed									= 0f;
		growthAnim.weight									= 1f;
		growthAnim.normalizedTime							= CurrentAge / maxAge;

		// Release, pose and idle are optional. The release clip starts paused at weight 0.
		if(release)
		{
			AnimationUtils.AddAnimationClipWhenDifferent(ModelObjectAnimation, release);
			releaseAnim											= ModelObjectAnimation[release.name];
			releaseAnim.speed									= 0f;
			releaseAnim.wrapMode								= WrapMode.ClampForever;
			releaseAnim.weight									= 0f;
		}

		if(pose)
		{
			AnimationUtils.AddAnimationClipWhenDifferent(ModelObjectAnimation, pose);
			poseAnim											= ModelObjectAnimation[pose.name];
			poseAnim.wrapMode									= WrapMode.Once;
			poseAnim.weight										= 0f;
		}

		if(idle)
		{
			AnimationUtils.AddAnimationClipWhenDifferent(ModelObjectAnimation, idle);
			idleAnim											= ModelObjectAnimation[idle.name];
			idleAnim.wrapMode									= WrapMode.Once;
			idleAnim.weight										= 0f;
		}

		// Only clips that exist are collected. CrossFade blends between the states in this array.
		List<AnimationState>	tmpAnimList	= new List<AnimationState>();

		if(growth)
			tmpAnimList.Add(growthAnim);

		if(pose)
			tmpAnimList.Add(poseAnim);

		if (idle)
			tmpAnimList.Add(idleAnim);

		if(release)
			tmpAnimList.Add(releaseAnim);

		blendAnimCollection		= tmpAnimList.ToArray();


		// Sockets, fruit objects, growth times and ready flags are parallel arrays indexed by
		// socket.
		fruitSocketLinks		= AttachLinkToSockets(linkType);
		fruitObjects			= new ICollectibleObject[fruitSocketLinks.Length];

		fruitGrowthTimes		= new float[fruitSocketLinks.Length];
		fruitReadyToRelease		= new bool[fruitSocketLinks.Length];

		SetInitialFruitsGrowthTimes();
		AddSpellsComponents();

		// Negating the negative pause gives a positive countdown.
		explosionTime			= -GenerateInitialFruitTime();

		ModelObjectAnimation.Sample();
	}

	private void Start()
	{
		InitializeSound();
		// Clears every clip's time and weight, then reapplies the growth pose for the current age.
		ForceResetShapeToAge(CurrentAge);
	}

	private void InitializeSound()
	{
		// The sound is built only when a name is set; every later play call checks
		// ReleaseSoundInfo for null first.
		if (releaseSoundInfoData.soundName != SoundName._none)
		{
			ReleaseSoundInfo = new SoundInfo(releaseSoundInfoData, true);
			ReleaseSoundInfo.Position = SoundSourcePosition;
		}
	}

	private void AddSpellsComponents()
	{
		// Each spell target component points back at this plant, so spells reach Degenerate,
		// Growth and Burn.
		DegenerateTargetComponent	degenerateTarget	= gameObject.AddComponent<DegenerateTargetComponent>();
		degenerateTarget.DegenerateTarget				= this;

		GrowthSpellTargetComponent	growthSpellTarget	= gameObject.AddComponent<GrowthSpellTargetComponent>();
		growthSpellTarget.GrowthSpellTarget				= this;

		BurnSpellTargetComponent	burnSpellTarget		= gameObject.AddComponent<BurnSpellTargetComponent>();
		burnSpellTarget.BurnSpellTarget					= this;
	}

	private void SetInitialFruitsGrowthTimes()
	{
		// With simultaneousFruitsGrowth every socket shares one random pause; otherwise each
		// socket draws its own. All values are negative.
		float	growthTime	= GenerateInitialFruitTime();

		for(int i = 0;i < fruitGrowthTimes.Length;i++)
		{
			if(simultaneousFruitsGrowth == false)
				growthTime					= GenerateInitialFruitTime();

			fruitGrowthTimes[i]	= growthTime;
		}
	}

	private void Update()
	{
		if(Time.timeScale == 0f)
			return;

		if(IsDestroyed)
			return;

		// Age decides the phase: growth until maxAge, fruiting from then on.
		if(IsTreeAdult)
			UpdateAdult(Time.deltaTime*FertilityRatio);
		else
			UpdateGrowth(Time.deltaTime*FertilityRatio);



		if(proxyWhenAdult != null)
		{
			// With setProxyWhenFruitsGrown, the plant only counts as adult if every socket holds
			// an IGrowable fruit that is fully grown. An empty socket is null, fails the IGrowable
			// cast and so blocks the proxy.
			bool	isAdult	= IsTreeAdult;

			if(isAdult && setProxyWhenFruitsGrown == true)
			{
				if(fruitObjects.Length > 0)
				{
					foreach(ICollectibleObject obj in fruitObjects)
					{
						IGrowable	objGrowable	= obj as IGrowable;

						if(objGrowable != null)
						{
							if(objGrowable.IsFullyGrown == false)
							{
								isAdult	= false;
								break;
							}
						}
						else
						{
							isAdult	= false;
							break;
						}
					}
				}
			}

			if(isAdult)
			{
				// The proxy is toggled only when its state actually changes.
				if(ProxyObjectGameObject == null || ProxyObjectGameObject.activeSelf == false)
					EnableProxy();
			}

			if(isAdult == false)
			{
				if(ProxyObjectGameObject != null && ProxyObjectGameObject.activeSelf == true)
					DisableProxy();
			}
		}
	}

	private void EnableProxy()
	{
		// The animated model is hidden while the proxy shows. The proxy is created once under the
		// root with the model's local transform, then reused.
		ModelObjectGameObject.SetActive(false);

		if(ProxyObjectGameObject == null)
		{
			ProxyObjectGameObject					= Instantiate(proxyWhenAdult) as GameObject;
			Transform	proxyTransform				= ProxyObjectGameObject.transform;

			proxyTransform.parent					= RootGameObject.transform;
			proxyTransform.localPosition			= ModelObjectTransform.localPosition;
			proxyTransform.localRotation			= ModelObjectTransform.localRotation;
			proxyTransform.localScale				= ModelObjectTransform.localScale;
		}
		ProxyObjectGameObject.SetActive(true);
		ProxyObjectEnabled	= true;
		ForceResetShapeToAdult();
	}

	private void DisableProxy()
	{
		ModelObjectGameObject.SetActive(true);

		if(ProxyObjectGameObject != null)
			ProxyObjectGameObject.SetActive(false);

		ProxyObjectEnabled	= false;
	}

	private void FixedUpdate()
	{
		if(IsDestroyed)
			return;

		// Every mode other than Explosion, NoRelease included, goes through UpdateRelease.
		// NoRelease never flags fruit as ready.
		switch(releaseMode)
		{
		case ReleaseMode.Explosion:
			UpdateExplosion(Time.fixedDeltaTime);
			break;

		default:
			UpdateRelease(Time.fixedDeltaTime);
			break;
		}
	}

	private IRigidbodyLink[] AttachLinkToSockets(LinkType linkType)
	{
		switch(linkType)
		{
		case LinkType.Hanging:	return AttachLinkToSockets<HangingFruitLinkComponent>();
		case LinkType.Fixed:	return AttachLinkToSockets<FixedFruitLinkComponent>();
		default:				throw new GameException("Not supported link type");
		}
	}

	/// <summary>
	/// Searches for sockets named prefix+1, prefix+2 and so on, stopping at the first missing
	/// number. Sockets 1, 2 and 4 yield two links. Existing link components are reused, and only
	/// newly added fixed links receive releaseVelocityBoost.
	/// </summary>
	private IRigidbodyLink[] AttachLinkToSockets<T>() where T : Component, IRigidbodyLink
	{
		string				socketNamePrefix	= GameRoot.Instance.Config.FruitSocketPrefix;
		List<Transform>		socketTransforms	= new List<Transform>();
		int					index				= 1;
		Transform			socket				= ModelObjectTransform.Search(socketNamePrefix + index);

		while(socket != null)
		{
			socketTransforms.Add(socket);
			index++;
			socket								= ModelObjectTransform.Search(socketNamePrefix + index);
		}

		List<IRigidbodyLink>	links	= socketTransforms.ConvertAll<IRigidbodyLink>((val) => {
			T	link	= val.GetComponent<T>();

			if(link == null)
			{
				link	= val.gameObject.AddComponent<T>();

				FixedFruitLinkComponent	fixedFruitLinkComponent	= link as FixedFruitLinkComponent;
				if(fixedFruitLinkComponent != null)
					fixedFruitLinkComponent.VelocityBoost	= releaseVelocityBoost;
			}

			return link;
		});

		return links.ToArray();
	}

	private void UpdateGrowth(float dTime)
	{
		// A plant below maxAge drops any fruit still hanging, for example after Degenerate lowers
		// its age.
		if(HasHangingFruits)
		{
			ReleaseCurrentLinks();
		}

		if(allowGrowth)
		{
			CurrentAge	+= dTime;
		}

		// Age 4 of 10 hands 0.4 to CrossFade as the growth clip's position.
		float		growthRatio	= Mathf.Clamp01(CurrentAge/maxAge);
		AnimationUtils.CrossFade(blendAnimCollection, growthAnim,	1f,		1f,					growthRatio,	1f, dTime);

		// The plant object is destroyed once the growth clip's time is exactly zero.
		if(growthAnim.time == 0f)
		{
			ObjectUtils.Destroy(gameObject);
		}
	}

	private void UpdateAdult(float dTime)
	{
		// Worked case with fruitGrowTime 5 and a timer starting at -3. After 3 s the timer turns
		// positive and a fruit spawns. Its growth ratio then rises to 1 when the timer reaches 5
		// s, and at that point the fruit is flagged ready once, unless the mode is NoRelease.
		float		deltaTimeForEachFruit		= dTime;

		for(int i = 0;i < fruitSocketLinks.Length;i++)
		{
			fruitGrowthTimes[i]	+= deltaTimeForEachFruit;

			if(releaseMode != ReleaseMode.NoRelease && fruitGrowthTimes[i] >= fruitGrowTime && !fruitReadyToRelease[i])
			{
				fruitReadyToRelease[i]	= true;
				fruitsToReleaseCount++;
			}

			// A fruit spawns only on an empty socket whose pause is over.
			if(fruitGrowthTimes[i] > 0f && fruitSocketLinks[i].IsChildBodyAttached == false)
			{
				AddObjectToLinkAt(i, fruitGrowthTimes[i]/fruitGrowTime);
			}

			if(fruitGrowthTimes[i] > 0f)
			{
				IGrowable	fruitGrowable	= fruitObjects[i] as IGrowable;

				if(fruitGrowable != null)
				{
					float	growthRatio	= Mathf.Clamp01(fruitGrowthTimes[i]/fruitGrowTime);
					fruitGrowable.SetGrowthRatio(growthRatio);
				}
			}
		}
	}

	private void UpdateRelease(float dTime)
	{
		// Without a release clip, every ready fruit drops in the same step and the sound plays
		// once for the batch.
		if(releaseAnim == null)
		{
			if(fruitsToReleaseCount > 0)
			{
				for(int i = 0;i < fruitReadyToRelease.Length;i++)
				{
					if(fruitReadyToRelease[i])
					{
						ReleaseLinkAt(i);
					}
				}

				if (ReleaseSoundInfo != null)
					GameRoot.Instance.SoundManager.PlaySound(ReleaseSoundInfo);

				if(destroyOnFruition == true)
				{
					currentAge		= 0f;					
					IsAgeLocked		= true;
				}
			}

			if(idleAnim != null && IsTreeAdult)
			{
				AnimationUtils.CrossFade(blendAnimCollection, idleAnim,	1f,		weightBlendingSpeed, dTime);
			}
			return;
		}

		// With a release clip, ready fruit detach when the clip's normalizedTime reaches
		// releaseFruitAnimationTime. fruitsReleased stops a second release during the same pass of
		// the clip.
		if(fruitsReleased == false && fruitsToReleaseCount > 0 && releaseAnim.normalizedTime >= releaseFruitAnimationTime)
		{
			for(int i = 0;i < fruitReadyToRelease.Length;i++)
			{
				if(fruitReadyToRelease[i])
				{
					ReleaseLinkAt(i);
				}
			}

			fruitsReleased	= true;

			// In simultaneous mode every socket timer restarts with one shared pause, including
			// sockets whose fruit is still growing.
			if(simultaneousFruitsGrowth)
			{
				SetInitialFruitsGrowthTimes();
			}

			if(releaseMode == ReleaseMode.Shot && ReleaseSoundInfo != null)
				GameRoot.Instance.SoundManager.PlaySound(ReleaseSoundInfo);

			if(destroyOnFruition == true)
			{
				currentAge		= 0f;					
				IsAgeLocked		= true;
			}
		}

		if(IsTreeAdult == false)
			return;

		// A new release pass starts only while the clip is rewound and fully faded out.
		if(fruitsToReleaseCount > 0 && releaseAnim.time == 0f && releaseAnim.weight == 0f)
			releasing	= true;

		// The cycle runs like this. The release clip fades up, and at full weight with time zero
		// it gets its speed and plays. At its end, releasing clears and idle fades back in. Once
		// the clip's weight reaches zero it is rewound and paused, and fruitsReleased is cleared
		// for the next pass.
		if(releasing)
		{
			AnimationUtils.CrossFade(blendAnimCollection, releaseAnim,	1f,		weightBlendingSpeed, dTime);
		}
		else
		{
			AnimationUtils.CrossFade(blendAnimCollection, idleAnim,		1f,		weightBlendingSpeed, dTime);
		}

		if(releaseAnim.normalizedTime >= 1f)
			releasing	= false;

		if(releaseAnim.weight == 0f && releaseAnim.normalizedTime >= 1f)
		{
			releaseAnim.time	= 0f;
			releaseAnim.speed	= 0f;
			fruitsReleased		= false;
		}

		if(releaseAnim.weight == 1f && releaseAnim.time == 0f)
		{
			releaseAnim.speed	= releaseAnimationSpeed;
			
			// The sound timing depends on the mode: Throw plays at the start of the clip, Shot
			// plays at the moment fruit detach.
			if(releaseMode == ReleaseMode.Throw && ReleaseSoundInfo != null)
				GameRoot.Instance.SoundManager.PlaySound(ReleaseSoundInfo);
		}
	}

	private void UpdateExplosion(float dTime)
	{
		if(IsTreeAdult == false)
			return;

		// Only an adult plant counts down. The phase before zero shows idle; after zero it either
		// explodes at once or, with a release clip, fades that clip in and explodes once it passes
		// releaseFruitAnimationTime at full weight.
		explosionTime	-= dTime;

		if(explosionTime > 0f && idleAnim != null)
		{
			AnimationUtils.CrossFade(blendAnimCollection, idleAnim,	1f,		weightBlendingSpeed, dTime);
		}

		if(explosionTime <= 0f && releaseAnim != null)
		{
			AnimationUtils.CrossFade(blendAnimCollection, releaseAnim,	1f,		weightBlendingSpeed, dTime);
		}

		if(explosionTime <= 0f && releaseAnim == null)
		{
			Explode();
		}
		else if(releaseAnim != null)
		{
			if(releaseAnim.normalizedTime >= releaseFruitAnimationTime && releaseAnim.weight == 1f)
			{
				Explode();				
			}

			if(releaseAnim.weight == 0f)
			{
				releaseAnim.time	= 0f;
				releaseAnim.speed	= 0f;			
			}

			if(releaseAnim.weight == 1f && releaseAnim.time <= 0f)
			{
				releaseAnim.speed	= releaseAnimationSpeed;
			}
		}
	}

	private void Explode()
	{
		if(ReleaseSoundInfo != null)
			GameRoot.Instance.SoundManager.PlaySound(ReleaseSoundInfo);

		// Schedules the next explosion. Age is written to the field directly, which bypasses
		// IsAgeLocked and drops the plant back below maxAge, so it regrows before it can explode
		// again.
		explosionTime				= -GenerateInitialFruitTime();
		currentAge					= initialAgeRatio*maxAge;

		ForceResetShapeToBeginning();

		Vector3	spawnPoint	= ModelObjectTransform.TransformPoint(explosionOffset);

		for(int i = 0;i <= fruitsCountOnExplode;i++)
		{
			// Half of explosionAngle is passed as the spread around up: 45 for the default 90.
			// Each fruit leaves along its direction at releaseVelocityBoost.
			Vector3		direction			= MathUtils.RandomVector(Vector3.up, explosionAngle*0.5f);					

			// The rotation turns the fruit's back face along its flight direction.
			GameObject	spawnedObject		= Instantiate(fruit, spawnPoint, Quaternion.FromToRotation(- Vector3.forward, direction)) as GameObject;

			spawnedObject.rigidbody.velocity	= direction*releaseVelocityBoost;

			CollectibleObjectComponent	spawnedCollectibleObjectComponent	= spawnedObject.GetComponent<CollectibleObjectComponent>();

			IDecayable	decayable	= spawnedCollectibleObjectComponent.CollectibleObject as IDecayable;

			if(decayable != null)
			{
				decayable.IsDecaying	= true;
			}
		}

		if(spawnedOnExplode != null)
		{
			Instantiate(spawnedOnExplode, spawnPoint, ModelObjectTransform.rotation);
		}

		if(destroyOnFruition == true)
		{
			currentAge		= 0f;					
			IsAgeLocked		= true;
		}
	}

	private void ForceResetShapeToAge(float age)
	{
		// Zeroes time and weight on every state in the Animation. Only growth is left at full
		// weight, posed at the age ratio clamped to 0 to 1.
		foreach(AnimationState anim in ModelObjectAnimation)
		{
			anim.time		= 0f;
			anim.weight		= 0f;
		}

		growthAnim.weight			= 1f;
		growthAnim.normalizedTime	= Mathf.Clamp01(age/maxAge);
	}

	private void ForceResetShapeToBeginning()
	{
		foreach(AnimationState anim in ModelObjectAnimation)
		{
			anim.time		= 0f;
			anim.weight		= 0f;
		}

		// growthAnim keeps the time of 0 set by the loop above, giving the youngest pose.
		growthAnim.weight			= 1f;
	}
	
	private void ForceResetShapeToAdult()
	{
		foreach(AnimationState anim in ModelObjectAnimation)
		{
			anim.time		= 0f;
			anim.weight		= 0f;
		}

		growthAnim.weight			= 1f;
		// Poses the fully grown shape.
		growthAnim.normalizedTime	= 1f;
	}

	/// <summary>
	/// initialStadium is the timer over fruitGrowTime; a timer of 0.1 with fruitGrowTime 5 starts
	/// the fruit at 0.02.
	/// </summary>
	private void AddObjectToLinkAt(int linkIndex, float initialStadium)
	{
		IRigidbodyLink	linkObject			= fruitSocketLinks[linkIndex];

		GameObject		spawnedObject		= Instantiate(fruit,
										linkObject.Transform.position, linkObject.Transform.rotation) as GameObject;

		linkObject.AttachChildBody(spawnedObject.rigidbody);

		// The fruit prefab needs a CollectibleObjectComponent, because its CollectibleObject is
		// used with no null check.
		CollectibleObjectComponent	spawnedCollectibleObjectComponent	= spawnedObject.GetComponent<CollectibleObjectComponent>();

		ICollectibleObject	childComponent	= spawnedCollectibleObjectComponent.CollectibleObject;

		// A fruit cannot be collected while it hangs; ReleaseLinkAt makes it collectible again.
		childComponent.IsCollectible		= false;

		IGrowable	growable	= childComponent as IGrowable;
		if(growable != null)
		{
			growable.SetGrowthRatio(initialStadium);
		}

		fruitObjects[linkIndex]			= childComponent;

		hangingFruitsCount++;
	}

	/// <summary>
	/// Expects a fruit in the slot. Decrementing only when the ready flag was set keeps
	/// fruitsToReleaseCount matching the flags.
	/// </summary>
	private void ReleaseLinkAt(int linkIndex)
	{
		ICollectibleObject	fruit				= fruitObjects[linkIndex];

		if(fruitReadyToRelease[linkIndex])
		{
			fruitsToReleaseCount--;
		}
		fruitReadyToRelease[linkIndex]	= false;

		fruitSocketLinks[linkIndex].DetachChildBody();
		fruit.IsCollectible				= true;

		IDecayable	decayable	= fruit as IDecayable;
		if(decayable != null)
		{
			decayable.IsDecaying	= true;
		}

		fruitObjects[linkIndex]			= null;

		// The slot restarts with a fresh negative pause before the next fruit.
		fruitGrowthTimes[linkIndex]		= GenerateInitialFruitTime();

		hangingFruitsCount--;

		IGrowable	fruitGrowable	= fruit as IGrowable;
		// A fruit released below minGrowthOnRelease (default 0.2) that has a rigidbody is
		// destroyed instead of being left to collect.
		if(fruitGrowable != null && fruitGrowable.GetGrowthRatio() < minGrowthOnRelease && fruit.Rigidbody != null)
		{
			fruit.Destroy();
		}
	}

	private void ReleaseCurrentLinks()
	{
		// Releases every occupied socket whether or not its fruit is ready.
		for(int i = 0;i < fruitObjects.Length;i++)
		{
			if(fruitObjects[i] != null)
			{
				ReleaseLinkAt(i);
			}
		}
	}

	private float GenerateInitialFruitTime()
	{
		// Returns a negative pause: with the range 0 to 10 the result lies between 0 and -10.
		// Callers that need a positive countdown negate it.
		return -UnityEngine.Random.Range(newFruitGrowMinPause, newFruitGrowMaxPause);
	}

	private void OnDestroy()
	{
		// Runs the destroy routine from the Destroyable base if it has not already run.
		if(IsDestroyed == false)
		{
			Destroy();
		}
	}

	protected override void OnDestroyInDestroyable()
	{
		base.OnDestroyInDestroyable();

		// Hanging fruit are released first, so they detach as collectible fruit before rootObject
		// goes.
		ReleaseCurrentLinks();
		Destroy(rootObject);
	}



	public void Degenerate(float strength)
	{
		if(allowDegenerate == false)
			return;

		// Maximum age 10 with ratio 0.1: if age falls below 1 it snaps to 0 and locks. The zero is
		// written before the lock is set; in the other order the setter would drop it. A plant
		// that is already locked ignores further Degenerate calls.
		CurrentAge	-= strength;

		if(CurrentAge < degenerateNoReturnAgeRatio*maxAge)
		{
			CurrentAge		= 0f;					
			IsAgeLocked		= true;
		}
	}

	public void Growth(GrowthSpellData growthSpellData)
	{
		if(allowGrowth == false)
			return;

		// Age is capped at maxAge. The bonus also goes to the timers of sockets holding fruit,
		// while empty sockets keep their pause.
		CurrentAge							+= growthSpellData.GrowthStrength;
		CurrentAge							= Math.Min(CurrentAge, maxAge);

		for(int i = 0;i < fruitGrowthTimes.Length;i++)
		{
			if(fruitSocketLinks[i].IsChildBodyAttached)
				fruitGrowthTimes[i]			+= growthSpellData.GrowthStrength;
		}
	}

	public void Burn(BurnSpellData burnSpellData, IVector3 burnPosition)
	{
		// Hands the degeneration to a task that calls Degenerate over the burn duration.
		DegenerateOverTimeTask	task	= new DegenerateOverTimeTask(this, burnSpellData.DegenerateStrength, burnSpellData.DegenerationDuration);
		GameRoot.Instance.TaskManager.Add(task);
	}
}
