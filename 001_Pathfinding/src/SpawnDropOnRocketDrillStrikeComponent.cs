/*
 * Drops prefab copies from above random grid cells when a rocket drill strikes. It listens for
 * structure-added messages until one arrives whose structure holds a RocketDrillComponent found by
 * ObjectUtils.FindComponentDown. It then stops listening and subscribes to that drill's strike
 * event. Each strike raises a counter, which is read on two curves: one gives the number of spawn
 * attempts, the other the chance that each attempt spawns.
 */
using Pathfinding;
using UnityEngine;

public class SpawnDropOnRocketDrillStrikeComponent : MonoBehaviour {

	public GameObject prefabToSpawn;
	
	[HideInInspector]
	[SerializeField] public TagMask tagMask;
	public float spawnHeight = 150;
	public AnimationCurve spawnPropabilityPerStrike = AnimationCurve.Linear(0, 0.1F, 10, 1f);
    public AnimationCurve maxSpawnsPerStrike = AnimationCurve.Linear(0, 1, 10, 1f);
	public int maxRandomTries = 10;

	private RocketDrillComponent RocketDrillComponent { get; set; }

	private int StrikesReceived { get; set; }
	
	void Start() {
		if(prefabToSpawn == null) {
			throw new System.NullReferenceException("prefabToSpawn");
		}
		Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messenger_StructureAdded);
	}


    void Messenger_StructureAdded(StructureAddedMessage message) {
        this.RocketDrillComponent = ObjectUtils.FindComponentDown<RocketDrillComponent>(message.Structure.GameObject.transform);
        if (this.RocketDrillComponent != null) {
            Messenger.RemoveListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messenger_StructureAdded);
            this.RocketDrillComponent.DrillStrike += RocketDrillComponent_DrillStrike;
        }
    }
	
	void RocketDrillComponent_DrillStrike (object sender, System.EventArgs e)
	{
		this.StrikesReceived++;
		// The cast truncates, so a curve value of 1.9 gives one attempt. With the default curve,
		// every strike gets exactly one attempt.
		int aMaxTriesThisStrike = (int) maxSpawnsPerStrike.Evaluate(StrikesReceived);
		for(int i = 0; i < aMaxTriesThisStrike; i++) {
			// With the default curve, strike 1 gives 0.1 + 0.9 × 0.1 = 0.19, strike 5 gives 0.55
			// and strike 10 gives 1.
			float aProbablityForThisStrike = spawnPropabilityPerStrike.Evaluate(StrikesReceived);
			if(UnityEngine.Random.value <= aProbablityForThisStrike) {
				GenerateObject(); 
			}
		}
	}
	
	void GenerateObject() {
		Cell aRandomCell;
		// The candidate cell is drawn with the tag mask's tagsChange value as the filter.
		MovementUtils.GetRandomCell((uint)tagMask.tagsChange, maxRandomTries, out aRandomCell);
		Vector3 aOrigin;
		GameRoot.Instance.TerrainGrid.GetCellCenterPoint(aRandomCell, out aOrigin);
		// The drop is placed spawnHeight units straight above the cell center, with no rotation.
		GameObject aNewDrop = Instantiate(this.prefabToSpawn, aOrigin + (Vector3.up * this.spawnHeight), Quaternion.identity) as GameObject;
	}
}
