/*
 * Releases rock pieces in step with strikes from a rocket drill. Start orders the pieces by
 * distance to a sort point and listens for added structures until one contains a
 * RocketDrillComponent, then subscribes to its DrillStrike. Each strike up to strikesToDestruct
 * frees the next share of pieces. Freed pieces become non-kinematic, take the transparent
 * material, and get unique-material and fade-and-destroy components. The last strike toggles the
 * completion objects, and each strike plays a sound if one is set.
 */
using UnityEngine;
using System;

public class DrilledRockComponent : MonoBehaviour {
	public Material stoneToDrillTransparentMaterial;
	public Transform[] rockPieces;
	public Transform sortPointTransform;
	public enum SortType {
		none, ClosestFirst, FurthestFirsting
	}

	public SortType sortType;
	public GameObjectsActivation activateOnCompleted;
	public GameObjectsActivation deactivateOnCompleted;
	public Transform soundSource;
	public SoundInfoData soundInfoData;

	/// <summary>
	/// The index of the next piece to release; the pieces before it are already freed.
	/// </summary>
	private int rocksReleased;

	public int strikesToDestruct = 10;

	private RocketDrillComponent RocketDrillComponent {
		get;set;
	}

	private int StrikesReceived {
		get;
		set;
	}

	private void Start() {
		if(soundSource == null) {
			soundSource = transform;
		}
		if(sortType != SortType.none && rockPieces.Length > 0) {
			Vector3 sortPoint = Vector3.zero;
			if(sortPointTransform != null) {
				sortPoint = sortPointTransform.position;
			} else {
				foreach(Transform t in rockPieces) {
					sortPoint += t.position;
				}
				sortPoint /= rockPieces.Length;
			}
			float[] distances = rockPieces.Convert(x => (x.position - sortPoint).sqrMagnitude);
			Array.Sort(distances, rockPieces);
			if(sortType == SortType.FurthestFirsting) {
				Array.Reverse(rockPieces);
			}
		}
		Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messenger_StructureAdded);
	}

	private void Messenger_StructureAdded (StructureAddedMessage message)
	{
		RocketDrillComponent rocketDrillStrukture = ObjectUtils.FindComponentDown<RocketDrillComponent>(message.Structure.GameObject.transform);
		// The listener is removed only once a drill is found, so later structures keep being
		// checked until then.
		RocketDrillComponent = rocketDrillStrukture;
		if(RocketDrillComponent != null) {
			Messenger.RemoveListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messenger_StructureAdded);
			RocketDrillComponent.DrillStrike += RocketDrillComponent_DrillStrike;
		}
	}

	private void RocketDrillComponent_DrillStrike(object sender, EventArgs e) {
		if(StrikesReceived >= strikesToDestruct) {
			return;
		}
		StrikesReceived++;

		float destructRatio = (float)StrikesReceived / (float)strikesToDestruct;
		// With 7 pieces and 10 strikes: strike 2 gives (int)1.4 = 1 and strike 3 gives (int)2.1 =
		// 2, so strike 3 releases one more piece. Strike 10 reaches all 7.
		int rocksToRelease = (int)(destructRatio * rockPieces.Length) - rocksReleased;
		for(int i = rocksReleased ; i < rocksReleased + rocksToRelease; i ++) {
			rockPieces[i].rigidbody.isKinematic = false;
			rockPieces[i].rigidbody.WakeUp();
			rockPieces[i].renderer.sharedMaterial = stoneToDrillTransparentMaterial;
			{
				MakeMaterialsUniqueComponent makeMaterialsUnique = rockPieces[i].gameObject.AddComponent<MakeMaterialsUniqueComponent>();
				makeMaterialsUnique.recursive = true;
				makeMaterialsUnique.destroyMaterialsWithObject = true;
				makeMaterialsUnique.doNotDuplicateMaterials = true;
			}
			{
				FadeAndDestroyObjectComponent fadeAndDestroy = rockPieces[i].gameObject.SafeGetComponent<FadeAndDestroyObjectComponent>();
				fadeAndDestroy.enabled = true; 
			}
		}
		rocksReleased += rocksToRelease;
		if(StrikesReceived >= strikesToDestruct) {
			activateOnCompleted.Activate();
			deactivateOnCompleted.Deactivate();
		}

		// The sound plays at soundSource's position at the moment of the strike.
		if(soundInfoData.soundName != SoundName._none) {
			SoundInfo info = new SoundInfo(soundInfoData);
			info.AutoDestroy = true;
			info.Position = new Vector3Wrapper(soundSource.position);
			GameRoot.Instance.SoundManager.PlaySound(info);
		}
	}
}
