/*
 * Fills a statue as fruits enter its trigger, and swaps its structure for a new one once it is
 * full. Start checks the references, sets up the state clip so that only code moves it, and finds
 * the structure below this object. Each fruit that enters adds its value and explodes, and
 * UpdateState turns the total into a target between 0 and 1. FixedUpdate eases the clip's
 * normalized time toward that target. At 0.95 the old structure is destroyed and the prefab's
 * structure is placed on the same cell with the same orientation.
 */
using UnityEngine;

public class FatBigStatueComponent : MonoBehaviour
{
	public TriggerEventsComponent fruitEatingTrigger;
	public Animation targetAnimation;
	public AnimationClip stateAnimationClip;
	public GameObject structureToSpawnPrefab;

	public int fruitsValueToEat = 100;
	
	private float FruitsValueEaten { get; set; }
	private AnimationState StateAnimationAnim { get; set; }
	private float TargetProgress { get; set; }
	private float velocity = 0f;

	private IStructure Structure { get; set; }

	#region Monobehaviour
	
	private void Start()
	{
		if (fruitEatingTrigger == null)
		{
			throw new System.NullReferenceException("fruitEatingTrigger");
		}
		fruitEatingTrigger.TriggerEnter += FruitEatingTrigger_TriggerEnter;
		
		if (targetAnimation == null)
		{
			throw new System.NullReferenceException("targetAnimation");
		}
		
		if (stateAnimationClip == null)
		{
			throw new System.NullReferenceException("stateAnimationClip");
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(targetAnimation, stateAnimationClip);
		StateAnimationAnim = targetAnimation[stateAnimationClip.name];
		StateAnimationAnim.wrapMode = WrapMode.PingPong;
		// With speed zero the clip never advances by itself, so its normalizedTime is set only by
		// FixedUpdate.
		StateAnimationAnim.speed = 0f;
		StateAnimationAnim.weight = 1f;
		StateAnimationAnim.enabled = true;
		
		// The prefab is compared with this object so that the statue cannot respawn itself.
		if (structureToSpawnPrefab == this.gameObject)
		{
			throw new GameException("structureToSpawnPrefab cannot reference to this. (self referencing not considered prefab)");
		}
		
		StructureComponent structureComponent = ObjectUtils.FindComponentDown<StructureComponent>(transform);
		Structure = structureComponent.Structure;
		
		UpdateState();
	}
	
	#endregion
	
	#region Events
	
	private void FruitEatingTrigger_TriggerEnter(object sender, TriggerEnterEventArgs e)
	{
		// Only a collectible whose object is an IFruit counts, and any other collider entering the
		// trigger is ignored.
		CollectibleObjectComponent collectibleObjectComs = ObjectUtils.FindComponentDown<CollectibleObjectComponent>(e.Other.transform);
		
		if (collectibleObjectComs != null)
		{
			IFruit fruit = collectibleObjectComs.CollectibleObject as IFruit;
			
			if (fruit != null)
			{
				FruitsValueEaten += fruit.Value;
				fruit.Explode();
				
				UpdateState();
			}
		}
	}
	
	#endregion
	
	#region Methods & Functions
	
	private void UpdateState()
	{
		// The division is in floating point because FruitsValueEaten is a float: with
		// fruitsValueToEat at 100, eating 130 gives 1.3, which is clamped to 1.
		TargetProgress = Mathf.Clamp01(FruitsValueEaten / fruitsValueToEat);
	}
	
	private void FixedUpdate()
	{
		// SmoothDamp with a one-second smooth time eases toward the target, and the velocity field
		// carries its state between steps.
		float normalizedTime = Mathf.SmoothDamp(StateAnimationAnim.normalizedTime, TargetProgress, ref velocity, 1f, float.MaxValue, Time.fixedDeltaTime);
		StateAnimationAnim.normalizedTime = normalizedTime;
		
		if (normalizedTime >= 0.95f  && Structure != null)
		{
			Cell cell = Structure.Cell;
			StructureOrientation structureOrientation = Structure.StructureOrientation;
			
			Structure.Destroy();
			// Clearing Structure after the destroy stops a second replacement on later steps, even
			// while the time stays at 0.95 or above.
			Structure = null;
			
			PlaceNewStructure(cell, structureOrientation);
		}
	}
	
	private void PlaceNewStructure(Cell cell, StructureOrientation structureOrientation)
	{
		// Nothing is placed if the prefab is unset or yields no prebuild data.
		if (structureToSpawnPrefab != null)
		{
			IStructurePrebuildData structurePrebuildData = StructureUtils.ExtractStructurePrebuildData(structureToSpawnPrefab);
			
			if (structurePrebuildData != null)
			{
				GameRoot.Instance.GridSystem.PlaceStructure(structurePrebuildData, cell, structureOrientation);
			}
		}
	}
	
	#endregion
}
