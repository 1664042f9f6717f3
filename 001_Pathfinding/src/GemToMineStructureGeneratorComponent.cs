/*
 * Builds a mineable gem structure guarded by an outer shell, which must be broken before mining
 * can start. The shell is exposed as an attack target, whose delegates read this component's
 * state, and as a blast spell target added in Awake. Both damage paths lower the shell health
 * binding, spawn a hit effect, show damage text and recompute the destruction progress. At full
 * progress, SetOuterShellDestructionProgress hides the shell, spawns its debris and sets
 * CanBeMined. When the mining progress reaches 1, GemMiningCompleted spawns the finished prefab
 * and the gems, then destroys the structure.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GemToMineStructureGeneratorComponent : StructureGeneratorComponent
{
	public int maxMinersCount = 4;
	public float mimsSecondsToActivate = 10f;
	
	public Transform[] constructionSpots;
	
	public GameObject outerShell;
	public GameObject outerShellDestructionPrefab;
	public GameObject outerShellHitEffect;
	public int outerShellStrength = 10;
	
	public GameObject finishedMiningPrefab;
	
	public Transform[] gemsSpawnPoints;
	public GameObject[] gemsPrefabs;
	public int gemsCount = 2;
	
	public Transform notificationPosition;
	
	private IVector3 NotificationPosition { get; set; }
	
	/// <summary>
	/// Reads and writes the health stored in GemToMine's binding, so it is usable only after
	/// OnGenerateStructureData has created GemToMine.
	/// </summary>
	public float CurrentOuterShellStrength 
	{ 
		get
		{ 
			return GemToMine.OuterShellHealthProgressBinding.CurrentValue;
		}
		protected set
		{ 
			GemToMine.OuterShellHealthProgressBinding.CurrentValue = value;
		}
	}
	
	private GemToMine GemToMine { get; set; }
	
	private IVector3 OuterShellCenter { get; set; }
	private float OuterShellSize { get; set; }

    public void Awake()
    {
    	if (outerShell == null)
    	{
    		throw new NullReferenceException("outerShell");
    	}
    	if (outerShellDestructionPrefab == null)
    	{
    		throw new NullReferenceException("outerShellDestructionPrefab");
    	}
    	
    	// Both arrays must be non-empty and free of nulls because GemMiningCompleted indexes them
    	// with a modulo of their length.
    	if (gemsSpawnPoints.Length == 0 || Extensions.Contains<Transform>(gemsSpawnPoints, null))
    	{
    		throw new GameException("gemsSpawnPoints.Length == 0 or contains null object");
    	}
    	if (gemsPrefabs.Length == 0 || Extensions.Contains<GameObject>(gemsPrefabs, null))
    	{
    		throw new GameException("gemsPrefabs.Length == 0 or contains null object");
    	}
    	
    	if (notificationPosition == null)
    	{
    		notificationPosition = this.transform;
    	}
    	
    	// adding blast spell 
    	
    	BlastSpellTargetComponent blastSpellTargetComponent = this.gameObject.AddComponent<BlastSpellTargetComponent>();
    	// Blast spells reach BlastSpellTarget_Hit through the component added here to this object.
    	blastSpellTargetComponent.BlastSpellTarget = new BlastSpellTargetDelegated(BlastSpellTarget_Hit);
	}
	
	// ================================
	// StructureGeneratorComponent
	// ================================
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		NotificationPosition = new Vector3Transform(notificationPosition);
		
		// GemToMine does not exist yet at this point, so only the reactivation branch, which
		// null-checks it, could touch it.
		SetOuterShellDestructionProgress(0f);
		
		DelegatedAttackTarget attackTarget = new DelegatedAttackTarget(
			OnGetObject,
			OnIsOuterShellAvailable,
			OnOuterShellCenterPosition,
			OnOuterShellSize,
			OnOuterShellSufferDamage);
		
		// The attack target sits on the shell object itself, and its delegates answer for the
		// whole gem.
		AttackTargetComponent attackTargetComponent = outerShell.AddComponent<AttackTargetComponent>();
		attackTargetComponent.SetAttackTarget(attackTarget);
		
		if (outerShell.collider == null)
		{
			throw new GameException("OuterShell must have a collider.");
		}
		
		OuterShellCenter = new Vector3Collider(outerShell.collider);
		// The length of the bounds diagonal is used as the size: bounds of 2 by 2 by 1 give 3.
		OuterShellSize = outerShell.collider.bounds.size.magnitude;

		// Each spot's local position and rotation are rotated by the inverse of gameObject's
		// rotation, which cancels that rotation for spots parented under it.
		Quaternion gameObjectRotationReversed = Quaternion.Inverse(gameObject.transform.rotation);
		foreach (Transform constructionSpot in constructionSpots)
		{
			constructionSpot.localPosition = gameObjectRotationReversed * constructionSpot.localPosition;
			constructionSpot.localRotation = gameObjectRotationReversed * constructionSpot.localRotation;
		}
		
		SpotData[] spotDatas = new SpotData[constructionSpots.Length];
		for (int i = 0; i < constructionSpots.Length; i++)
		{
			spotDatas[i] = new SpotData(
				new Vector3Transform(constructionSpots[i]),
				new QuaternionTransform(constructionSpots[i]));
		}
		
		// A list with no spots is passed as null rather than as an empty array.
		if (spotDatas.Length == 0)
		{
			spotDatas = null;
		}
		
		GemToMine = new GemToMine(gameObject, orientation, prebuildData, outerShellStrength, spotDatas, maxMinersCount, mimsSecondsToActivate);
		
		GemToMine.MiningProgress.ProgressChanged += MiningProgress_ProgressChanged;
		
		return GemToMine;
	}
	
	private object OnGetObject()
	{
		return GemToMine;
	}
	
	private bool OnIsOuterShellAvailable()
	{
		// The shell can be attacked only while the gem is alive and not yet minable, which is
		// before the shell breaks.
		return !GemToMine.IsDestroyed && !GemToMine.CanBeMined.Value;
	}
	
	private IVector3 OnOuterShellCenterPosition()
	{
		return OuterShellCenter;
	}
	
	private float OnOuterShellSize()
	{
		return OuterShellSize;
	}
	
	private void OnOuterShellSufferDamage(object inflictor, int damage)
	{
		CurrentOuterShellStrength -= damage;
		GenerateHitEffectForDamage(damage);
		GenerateDamageText(damage);
		
		// With a strength of 10 and 4 health left, the progress is 1 minus 0.4, which is 0.6.
		// Health at or below 0 clamps to progress 1, which breaks the shell.
		GameObject outerShellDestructionInstance = SetOuterShellDestructionProgress(1f - Mathf.Clamp01((float)CurrentOuterShellStrength / (float)outerShellStrength));
	}
	
	private bool BlastSpellTarget_Hit(BlastSpellTargetDelegated source, BlastSpellData blastData)
	{
		CurrentOuterShellStrength -= blastData.Damage;
		GenerateHitEffectForDamage(blastData.Damage);
		GenerateDamageText((int)blastData.Damage);
		
		GameObject outerShellDestructionInstance = SetOuterShellDestructionProgress(1f - Mathf.Clamp01((float)CurrentOuterShellStrength / (float)outerShellStrength));

		// The instance is non-null only on the hit that broke the shell, so the explosion pushes
		// only the freshly spawned debris.
		if (outerShellDestructionInstance != null)
		{
			// getting all rigidbodies anwd apply explosion
			List<Rigidbody> children = ObjectUtils.FindComponentsDown<Rigidbody>(outerShellDestructionInstance.transform);
			foreach (Rigidbody rb in children)
			{
				// kinematic object doesn't interact to anythting
				if (!rb.isKinematic)
				{
					rb.AddExplosionForce(blastData.Force, blastData.Position, blastData.Range, blastData.UpwardModifier);
				}
			}
		}
		
		return false;
	}
	
	private void GenerateHitEffectForDamage(float damage)
	{
		if (outerShellHitEffect != null)
		{
			UnityEngine.Object.Instantiate(outerShellHitEffect, this.transform.position, this.transform.rotation);
		}
	}
	
	private void GenerateDamageText(int damage)
	{
		// The text appears at NotificationPosition, which falls back to this transform when no
		// position is set.
		TextNotification textNotification = GameRoot.Instance.NotificationCenter.GetDamageNotification(NotificationPosition, damage.ToString());
		ShowHideNotificationController showHideController = new ShowHideNotificationController(textNotification);
	}
	
	#region Events
	
	private void MiningProgress_ProgressChanged(object sender, ValueChangedEventArgs<float> e)
	{
		// Any progress at or above 1 triggers completion.
		if (e.Value >= 1f)
		{
			GemMiningCompleted();
		}
	}

    #endregion
	
	#region Methods & Functions
	
	private void GemMiningCompleted()
	{
		// Instantiate End picture
		if (finishedMiningPrefab != null)
		{
			UnityEngine.Object.Instantiate(finishedMiningPrefab, this.Structure.Position, this.Structure.Rotation);
		}
		
		// Instantiate gems
		int currentSpawnpoint = 0;
		for (int i = 0; i < gemsCount; i++)
		{
			Transform gemSpawnPoint = gemsSpawnPoints[currentSpawnpoint % gemsSpawnPoints.Length];
			GameObject gemPrefab = gemsPrefabs[currentSpawnpoint % gemsPrefabs.Length];
			GameObject gem = UnityEngine.Object.Instantiate(
				gemPrefab, 
				gemSpawnPoint.position, 
				gemSpawnPoint.rotation) as GameObject;
			
			currentSpawnpoint++;
		}
		
		// The structure is destroyed only after the gems and the finished prefab exist.
		this.Structure.Destroy();
	}
	
	private GameObject SetOuterShellDestructionProgress(float progress)
	{
		GameObject outerShellDestructionInstance = null;
		
		// Deactivate outer shell and spawn its destruction
		if (progress >= 1f && outerShell.activeSelf)
		{
			outerShell.SetActive(false);
			
			outerShellDestructionInstance = UnityEngine.Object.Instantiate(outerShellDestructionPrefab, this.Structure.Position, this.Structure.Rotation) as GameObject;
			
			GemToMine.CanBeMined.Value = true;
		}
		
		// Reactivate outer shell
		if (progress < 1f && !outerShell.activeSelf)
		{
			outerShell.SetActive(true);
			
			if (GemToMine != null)
			{
				GemToMine.CanBeMined.Value = false;
			}
		}

		// Change outer shell alpha
		if (outerShell.activeSelf)
		{
			// The alpha equals the destruction progress, so the shell grows more opaque as damage
			// builds up. Editing sharedMaterials changes every renderer that uses those materials.
			foreach (var material in outerShell.renderer.sharedMaterials)
			{
				Color newColor = material.color;
				newColor.a = progress;
				material.color = newColor;
			}
		}
		
		return outerShellDestructionInstance;
	}
	
	#endregion
}
