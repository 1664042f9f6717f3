/*
 * Simulates a tornado column that pulls nearby rigidbodies into a swirling wind and then
 * dissipates. Each Update counts down the duration, finds qualifying bodies inside the wind, and
 * diffs them against the previous set so OnAdded and OnRemoved run once per entry and exit.
 * FixedUpdate drives each tracked body's velocity toward the wind from GetWindVelocityAt and can
 * move the tornado along a curving path over the terrain grid. Entering characters get locomotion
 * suspended and rotation unfrozen; leaving ones are released and rotated upright by a task. After
 * the duration, the wind recedes from the bottom up and the object destroys itself once its
 * particles are gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using FuncFloatKFrame = System.Func<UnityEngine.Keyframe, float>;
using PredicateRigibody = System.Predicate<UnityEngine.Rigidbody>;

public class TornadoComponent : MonoBehaviour
{
	/// <summary>
	/// Height of the tornado pilar; is scaled by heightRatio
	/// </summary>
	public float height = 10.0f;

	/// <summary>
	/// Radius of the pilar in relation to the height ratio fro 0 to 1, where 0 if the radius at the bottom and 1 at the top
	/// </summary>
	public AnimationCurve pilarRadiusByHeight = AnimationCurve.Linear(0.0f,2.0f,1.0f,5.0f);
	/// <summary>
	/// Velocity of the wind at by height ratio for 0 (at the bottom) to 1(at the top)
	/// </summary>
	public AnimationCurve windSpeedByHeight = AnimationCurve.Linear(0.0f, 10.0f, 1.0f, 15.0f);
	/// <summary>
	/// Velocity of the wind by height ratio for 0 (at the bottom) to 1(at the top)
	/// </summary>
	public AnimationCurve windLiftByHeight = AnimationCurve.Linear(0.0f, 10.0f, 1.0f, 0.0f);
	/// <summary>
	/// Angle change of the velocity direction by radius (parametic) of the cilyndet from (0.0f to 1.0f)
	/// </summary>
	public AnimationCurve velocityAngleChangeByRadius = AnimationCurve.Linear(0.0f, -10.0f, 1.0f, 10.0f);
 	/// <summary>
	/// Ratio applied by velocityAngleChangeByRadius for a height ratio 0.0f to 1.0f
	/// </summary>
	public AnimationCurve velocityAngleChangeRatioByHeight = AnimationCurve.Linear(0.0f, 1.0f,1.0f, 1.0f);
	/// <summary>
	/// Fraction of the height the column reaches at a given time; the default grows linearly to
	/// full height at 6 seconds. After release, the same curve, evaluated at the time since
	/// release, sets how high from the bottom the wind has vanished.
	/// </summary>
	public AnimationCurve heightRatioByTime = AnimationCurve.Linear(0.0f, 0.0f, 6.0f, 1.0f);
	/// <summary>
	/// Target angular velocity that every tracked body is driven toward.
	/// </summary>
	public Vector3 objectsAngularVelocity = Vector3.one;
	public float duration = 5.0f;
	/// <summary>
	/// Heading change rate of the movement path, in degrees per second of TimePassed, used when
	/// isMoving is set.
	/// </summary>
	public float movementAngleChange = 30.0f;
	/// <summary>
	/// Movement speed along that heading as a function of TimePassed.
	/// </summary>
	public AnimationCurve movementVelocityByTime = AnimationCurve.EaseInOut(0.0f, 0.0f, 10.0f, 4.0f);
	/// <summary>
	/// Seconds a released character takes to rotate back upright; zero snaps it at once.
	/// </summary>
	public float characterRecoverRotTime = 2.0f;
	public float dimnishSoundSpeed = 1.0f;
	/// <summary>
	/// Sound for when the tornado is working.
	/// </summary>
	public SoundInfoData sound;
	public bool isMoving;
	public LayerMask targetsLayer;
	public CharacterPredicatesCollection targetsPredicate;
	public GameObject objectsEffect;
	/// <summary>
	/// Applied once to the start position, and re-added to each terrain-snapped position while
	/// moving.
	/// </summary>
	public Vector3 originShift = Vector3.zero;


	private ISoundData SoundData { get; set; }
	private Vector3 movementVelocity;
	private Vector3 targetPosition;
	/// <summary>
	/// Effect instance attached to each tracked body, so its emission can be stopped when the body
	/// leaves.
	/// </summary>
	private Dictionary<Rigidbody, GameObject> RigidbodyObjectEffects { get; set; }
	/// <summary>
	/// Locomotion-suspension handle held for each character inside, released in OnRemoved.
	/// </summary>
	private Dictionary<ICharacter, SemaphoreAccess> CharactersInside { get; set; }
	/// <summary>
	/// Bodies found inside the wind on the last Update; FixedUpdate applies forces only to these.
	/// </summary>
	private HashSet<Rigidbody> BodiesInside { get; set; }
	private Transform Transform { get; set; }
	private float MaxRadius { get; set; }
	private bool IsReleasingTornado { get; set; }
	private ParticleSystem[] TornadoParticleSystems { get; set; }
	private float TimePassed { get; set; }

	private void Awake()
	{
		Transform = transform;
		BodiesInside = new HashSet<Rigidbody>();
		RigidbodyObjectEffects = new Dictionary<Rigidbody, GameObject>();
		CharactersInside = new Dictionary<ICharacter, SemaphoreAccess>();

		// Largest value among the curve's keys; with the default keys 2 and 5 this is 5. It sizes
		// both the search sphere and the gizmo sampling.
		MaxRadius = pilarRadiusByHeight.keys.MaxBy((FuncFloatKFrame)(x => x.value)).value;
	}

	private void Start()
	{
		Transform.Translate(originShift);
		if (sound != null && sound.soundName != SoundName._none)
		{
			SoundInfo info = new SoundInfo(sound);
			Vector3Shift tornadoUpPostion = new Vector3Shift(new Vector3Transform(Transform), height * Vector3.up);
			info.Position = tornadoUpPostion;
			info.Loop = true;
			SoundData = GameRoot.Instance.SoundManager.PlaySound(info);
			// Starts silent; Update raises the volume by 1 per second until it reaches 1.
			SoundData.Volume = 0.0f;
		}
		TornadoParticleSystems = ObjectUtils.FindComponentsDown<ParticleSystem>(Transform).ToArray();
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		TimePassed += deltaTime;
		float remainingTime = duration - TimePassed;
		if (remainingTime <= 0)
		{
			if (!IsReleasingTornado)
			{
				ReleaseTornado();
			}
			if (IsReleasingTornado)
			{
				// Release happens once. Afterwards, each frame checks whether every particle
				// system is empty; with no particle systems, the object is destroyed immediately.
				bool destroy = true;
				foreach (ParticleSystem ps in TornadoParticleSystems)
				{
					destroy &= ps.particleCount == 0;
				}
				if (destroy)
				{
					ObjectUtils.Destroy(gameObject);
				}
			}
			return;
		}

		if (SoundData != null)
		{
			float volume = SoundData.Volume;
			volume += deltaTime * 1.0f;
			if (volume > 1.0f)
			{
				volume = 1.0f;
			}
			SoundData.Volume = volume;
		}

		float radius = MaxRadius;
		// Search sphere radius; with MaxRadius 5 it is about 7.07, centred at half the column
		// height.
		float range = radius * Mathf.Sqrt(2.0f);
		Vector3 position = Transform.position;
		position.y += height * 0.5f;
		Collider[] colliders = PhysicsUtils.OverlapSphereFix(position, range, (int)targetsLayer);
		HashSet<Rigidbody> bodiesInside = new HashSet<Rigidbody>();
		foreach (Collider c in colliders)
		{
			if (!IsBodyValid(c.rigidbody))
			{
				continue;
			}

			Vector3 velocity;
			// Only bodies inside the current wind column count, not everything the sphere
			// overlaps.
			if (GetWindVelocityAt(c.rigidbody.position, out velocity))
			{
				bodiesInside.Add(c.rigidbody);
			}
		}

		// Removals are handled before additions, and a body present in both sets triggers neither.
		HashSet<Rigidbody> removedBodies = new HashSet<Rigidbody>(BodiesInside);
		removedBodies.ExceptWith(bodiesInside);
		foreach (Rigidbody body in removedBodies)
		{
			OnRemoved(body);
		}

		HashSet<Rigidbody> newBodies = new HashSet<Rigidbody>(bodiesInside);
		newBodies.ExceptWith(BodiesInside);
		foreach (Rigidbody body in newBodies)
		{
			OnAdded(body);
		}

		// The new set replaces the old one, so the next frame's diff and FixedUpdate both use it.
		BodiesInside = bodiesInside;
	}

	/// <summary>
	/// Kinematic bodies are never taken. A body under a character must pass targetsPredicate and
	/// belong to a live, enabled character. A body under a collectible must be collectible, not
	/// destroyed and not carried. Any other dynamic body qualifies.
	/// </summary>
	private bool IsBodyValid(Rigidbody body)
	{
		if (body == null || body.isKinematic)
		{
			return false;
		}

		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(body.transform);
		if (characterComponent != null && characterComponent.Character != null)
		{
			ICharacter character = characterComponent.Character;
			if (!targetsPredicate.Result(character))
			{
				return false;
			}
			return !character.IsDestroyed && character.Enabled;
		}

		CollectibleObjectComponent collectibleComponent = ObjectUtils.FindComponentUp<CollectibleObjectComponent>(body.transform);
		if (collectibleComponent != null && collectibleComponent.CollectibleObject != null)
		{
			ICollectibleObject ic = collectibleComponent.CollectibleObject;
			return !ic.IsDestroyed && !ic.IsCarried && ic.IsCollectible;
		}

		return true;
	}

	private void OnAdded(Rigidbody body)
	{
		AddBodyEffect(body);
		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(body.transform);
		if (characterComponent != null && characterComponent.Character != null)
		{
			ICharacter character = characterComponent.Character;
			IMovementAI agentAI = character.AgentAI as IMovementAI;
			if (agentAI != null)
			{
				// suspends locomotion.  
				SemaphoreAccess access = agentAI.LocomotionSuspended.GetSemaphoreAccess();
				access.Signal();
				// Rotation constraints are cleared so the body can tumble; OnRemoved freezes them
				// again.
				character.CharacterModel.Body.constraints = RigidbodyConstraints.None;
				CharactersInside.Add(character, access);
			}
		}
	}

	private void OnRemoved(Rigidbody body)
	{
		// The effect is released before the null check, because a destroyed body can still have an
		// entry in the effect map.
		ReleaseBodyEffect(body);
		if (body == null)
		{
			return;
		}
		
		ICharacterComponent characterComponent = ObjectUtils.FindComponentUp<ICharacterComponent>(body.transform);
		if (characterComponent != null && characterComponent.Character != null)
		{
			ICharacter character = characterComponent.Character;
			Vector3 forward = character.Orientation * Vector3.forward;
			// A character facing straight up or down has no horizontal heading, so a random one is
			// picked before flattening; the target rotation keeps only yaw.
			if (forward.x == 0.0f && forward.z == 0.0f)
			{
				forward = Random.onUnitSphere;
			}
			forward.y = 0.0f;
			Quaternion rotation = Quaternion.LookRotation(forward.normalized, Vector3.up);
			// freezes the character's rotations
			character.CharacterModel.Body.constraints = RigidbodyConstraints.FreezeRotationX |
			                                            RigidbodyConstraints.FreezeRotationZ |
			                                            RigidbodyConstraints.FreezeRotationY;
			
			// restore rotation x and z so that he gets up
			var taskData = new Tuple<ICharacter, Quaternion, float>(character, rotation, 0.0f);
			// Each tick slerps from the current rotation toward the upright one with a growing
			// fraction. With a recover time of 2 and 0.5 s per tick, the fraction goes 0.25, 0.5,
			// 0.75, 1, ending exactly upright.
			var recoverTask = new DelegatedTask<Tuple<ICharacter, Quaternion, float>>(
				(task, dtime) =>
				{
					ICharacter targetCharacter = task.TaskData.Item1;
					if (targetCharacter == null || targetCharacter.IsDestroyed)
					{
						return TaskResult.End;
					}
					// If the constraints no longer match the frozen set, for example because
					// OnAdded cleared them when the character re-entered, the task stops instead
					// of fighting the physics.
					if (targetCharacter.CharacterModel.Body.constraints != 
					       		(RigidbodyConstraints.FreezeRotationX |
					        	 RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY))
						{
							return TaskResult.End;
						}
					Quaternion targetRotation = targetCharacter.CharacterModel.Body.rotation;
					Quaternion destRotation = task.TaskData.Item2;
					if (characterRecoverRotTime != 0.0f)
					{
						// taskData is the same object as task.TaskData, so progress accumulates
						// across ticks.
						taskData.Item3 += dtime / characterRecoverRotTime;
						if (taskData.Item3 > 1.0f)
						{
							taskData.Item3 = 1.0f;
						}
					}
					else
					{
						taskData.Item3 = 1.0f;
					}
					Quaternion newRotation = Quaternion.Slerp(targetRotation, destRotation, taskData.Item3);
					targetCharacter.CharacterModel.Body.rotation = newRotation;
					if (taskData.Item3 == 1.0f)
					{
						return TaskResult.End;
					}
					return TaskResult.Continue;
				},
				null,
				taskData);

			GameRoot.Instance.TaskManager.Add(recoverTask);

			
			// remocve impediment for locomotion
			SemaphoreAccess access;
			// Releasing the handle lifts the locomotion suspension added in OnAdded.
			if (CharactersInside.TryGetValue(character, out access))
			{
				access.Release();
			}
			
			CharactersInside.Remove(character);
		}
	}
	


	#region Handling Effect
	private void AddBodyEffect(Rigidbody body)
	{
		if (objectsEffect == null)
		{
			return;
		}

		// The effect is parented to the body so it follows it, and a DestroyParticleComponent is
		// set to observe its particle system's emission.
		GameObject go = Instantiate(objectsEffect, body.position, body.rotation) as GameObject;
		go.transform.parent = body.transform;
		ParticleSystem ps = go.transform.FindComponentDownSafe<ParticleSystem>();
		DestroyParticleComponent destroyPart = go.AddComponent<DestroyParticleComponent>();
		destroyPart.checkEmmisionFinished = true;
		destroyPart.particleSystemObserved = ps;

		RigidbodyObjectEffects.Add(body, go);
	}

	private void ReleaseBodyEffect(Rigidbody body)
	{
		if (objectsEffect == null)
		{
			return;
		}

		GameObject go = RigidbodyObjectEffects[body];
		bool unassigned = RigidbodyObjectEffects.Remove(body);
		// Only emission is stopped here, and only when the body still exists; the effect instance
		// itself is not destroyed by this method.
		if (body != null)
		{
			ParticleSystem ps = go.transform.FindComponentDown<ParticleSystem>();
			ps.enableEmission = false;
		}
	}
	#endregion

	private bool GetWindVelocityAt(Vector3 position, out Vector3 velocity)
	{
		Vector3 center = Transform.position;
		Vector3 pshifted = position - center;
		// While releasing, points below the receding bottom get no wind. With the default curve, 3
		// seconds after release the bottom sits at half height, so in a 10-unit column nothing
		// below 5 units counts.
		if (IsReleasingTornado)
		{
			float rTime = TimePassed - duration;
			float heightRatio = heightRatioByTime.Evaluate(rTime);
			if (pshifted.y < heightRatio * height)
			{
				velocity = Vector3.zero;
				return false;
			}
		}
		// Column height grows with time: with the default curve at TimePassed 3 it is 5, so a
		// point 2.5 above the base has hRatio 0.5.
		float heightRatioTime = height * heightRatioByTime.Evaluate(TimePassed);
		float hRatio = pshifted.y / heightRatioTime;
		float rRadiusRatio = pilarRadiusByHeight.Evaluate(hRatio);
		float currentRadio = Mathf.Sqrt(pshifted.x * pshifted.x + pshifted.z * pshifted.z);
		// Horizontal distance divided by the pillar radius at that height. At hRatio 0.5 the
		// default radius is 3.5, so a point 1.75 out gives 0.5.
		float radioRatio = currentRadio / rRadiusRatio;
		// Only points whose height ratio and radius ratio both lie between 0 and 1 get wind.
		if (hRatio > 1.0f || hRatio < 0.0f || radioRatio > 1.0f || radioRatio < 0.0f)
		{
			velocity = Vector3.zero;
			return false;
		}

		float speed = windSpeedByHeight.Evaluate(hRatio);
		Vector3 c2pshift = Vector3.Scale(new Vector3(1,0,1), pshifted);
		// A point on the axis has no radial direction, so a random horizontal one is chosen.
		if (c2pshift.x == 0.0f && c2pshift.z == 0.0f)
		{
			c2pshift = Random.onUnitSphere;
			c2pshift.y = 0.0f;
		}
		// The wind is tangential: up crossed with the radial offset, so an offset along +x gives a
		// direction along -z. It is scaled by the speed at that height, which is 12.5 at hRatio
		// 0.5 by default.
		velocity = Vector3.Cross(Vector3.up, c2pshift).normalized * speed;

		float angleChange = velocityAngleChangeByRadius.Evaluate(radioRatio);
		// The swirl angle depends on radial position and is scaled by the height factor before the
		// wind is rotated about the vertical.
		angleChange *= velocityAngleChangeRatioByHeight.Evaluate(hRatio);

		velocity = velocity.RotateVector(angleChange, Vector3.up);
		// Vertical lift replaces any vertical component; by default it is 5 at mid height and 0 at
		// the top.
		velocity.y = windLiftByHeight.Evaluate(hRatio);
		return true;
	}

	private void FixedUpdate()
	{
		float deltaTime = Time.fixedDeltaTime;

		// Destroyed bodies compare equal to null and are dropped before forces are applied.
		BodiesInside.RemoveWhere((PredicateRigibody)(x => x == null));
		foreach (Rigidbody body in BodiesInside)
		{
			Vector3 pos = body.position;
			Vector3 windVelocity;
			if (GetWindVelocityAt(pos, out windVelocity))
			{
				// VelocityChange ignores mass, so adding the difference sets the body's velocity
				// to the wind velocity for this step.
				Vector3 forceDelta = windVelocity - body.velocity;
				body.AddForce(forceDelta, ForceMode.VelocityChange);

				// The same approach sets angular velocity to objectsAngularVelocity.
				Vector3 angularForce = objectsAngularVelocity - body.angularVelocity;
				body.AddTorque(angularForce, ForceMode.VelocityChange);
			}
		}

		if (isMoving)
		{
			Vector3 position = Transform.position;
			// The heading turns at movementAngleChange degrees per second of elapsed time, so the
			// path curves. At 30 and TimePassed 3 the heading is 90 degrees from +x, along +z.
			float angleToChange = movementAngleChange * TimePassed * Mathf.Deg2Rad;
			Vector3 velocity = new Vector3(Mathf.Cos(angleToChange), 0.0f, Mathf.Sin(angleToChange))
			                   * movementVelocityByTime.Evaluate(TimePassed);
			position += velocity * deltaTime;
			Vector3 approximatedPosition;
			// The next position is snapped to the terrain grid. Outside the grid, TimePassed jumps
			// to duration, so the next Update releases the tornado.
			bool approximationResult = GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(position, out approximatedPosition);
			if (!approximationResult)
			{
				TimePassed = duration;
				// The very short smoothing time brings the transform almost to the target each
				// step while keeping the motion continuous.
				position = Vector3.SmoothDamp(Transform.position, position, ref movementVelocity, 0.01f, float.PositiveInfinity, deltaTime);
				Transform.position = position;
			}
			else
			{
				position = Vector3.SmoothDamp(Transform.position, approximatedPosition + originShift, ref movementVelocity, 0.01f, float.PositiveInfinity,
												deltaTime);
				Transform.position = position;
			}
		}
	}
	/// <summary>
	/// Stops particle emission and hands the sound to a fading task. Clearing SoundData ends
	/// Update's volume ramp and stops a later call, such as from OnDestroy, from starting a second
	/// fade.
	/// </summary>
	private void ReleaseTornado()
	{
		IsReleasingTornado = true;
		foreach (ParticleSystem ps in TornadoParticleSystems)
		{
			ps.enableEmission = false;
		}

		if (SoundData != null)
		{
			var dimnishSoundDataTask = new DimnishSoundTask(SoundData, dimnishSoundSpeed, true);
			GameRoot.Instance.TaskManager.Add(dimnishSoundDataTask);
			SoundData = null;
		}

	}

	/// <summary>
	/// Releases any bodies still tracked, so characters regain locomotion and start recovering
	/// upright.
	/// </summary>
	private void OnDestroy()
	{
		ReleaseTornado();
		foreach (Rigidbody body in BodiesInside)
		{
			if (body != null)
			{
				OnRemoved(body);
			}
		}
		BodiesInside.Clear();
	}

	private void OnDrawGizmos()
	{
		DrawCurrentTornado();
	}

	/// <summary>
	/// Samples 4000 random points in the MaxRadius-by-height cylinder and draws a short yellow line
	/// along the wind wherever there is wind.
	/// </summary>
	private void DrawCurrentTornado()
	{
		Vector3 center = Transform.position;

		int totalLines = 4000;
		for (int i = 0; i < totalLines; i++)
		{
			Vector2 spread = Random.insideUnitCircle * MaxRadius;
			float hpos = (Random.value) * height;
			Vector3 posToAdd = Vector3.zero;
			posToAdd.x += spread.x;
			posToAdd.z += spread.y;
			posToAdd.y += hpos;
			Vector3 velocity;
			if(GetWindVelocityAt(center + posToAdd, out velocity))
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawLine(center + posToAdd, center + posToAdd + velocity.normalized * 0.5f);
			}
		}
	}

	/// <summary>
	/// Draws cached wind samples for the fully grown column in blue, each with a red tip one tenth
	/// of the line's length, plus the yellow axis.
	/// </summary>
	private void DarwExpandedTornado()
	{
		if (gizmoPosA == null)
		{
			PrepareGizmosLineData();
		}
		Vector3 center = Transform.position;
		for (int i = 0; i < gizmoPosA.Count; i++)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(center + gizmoPosA[i], center + gizmoPosB[i]);
			Gizmos.color = Color.red;
			Gizmos.DrawLine(center + gizmoPosB[i], center + gizmoPosB[i] + (gizmoPosB[i] - gizmoPosA[i]) * 0.1f);
		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(center, center + Vector3.up * height);
	}

	private List<Vector3> gizmoPosA;
	private List<Vector3> gizmoPosB;
	private void PrepareGizmosLineData()
	{
		gizmoPosA = new List<Vector3>();
		gizmoPosB = new List<Vector3>();
		Vector3 center = Transform.position;
		
		int totalLines = 4000;
		// TimePassed is set to the growth curve's last key time so the samples use the full column
		// height, then set back to 0 afterwards.
		this.TimePassed = heightRatioByTime[heightRatioByTime.length - 1].time;
		for (int i = 0; i < totalLines; i++)
		{
			Vector2 spread = Random.insideUnitCircle * MaxRadius;
			float hpos = (Random.value) * height;
			Vector3 posToAdd = Vector3.zero;
			posToAdd.x += spread.x;
			posToAdd.z += spread.y;
			posToAdd.y += hpos;
			Vector3 velocity;
			if(GetWindVelocityAt(center + posToAdd, out velocity))
			{
				gizmoPosA.Add(posToAdd);
				gizmoPosB.Add(posToAdd + velocity.normalized * 0.5f);

			}
		}
		this.TimePassed = 0.0f;

	}
}
