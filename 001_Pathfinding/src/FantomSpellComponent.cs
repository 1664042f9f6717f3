/*
 * Summons a fantom character at the cast point, facing the nearest creeps-carrier character in
 * range, and kills it when the lifetime read from Fantom technology data runs out. Creation is
 * requested by a broadcast message, and the character is known only once FantomCreated is called
 * back with it.
 */
using UnityEngine;

public class FantomSpellComponent : RangedSpellComponent
{
	private ICharacter Fantom {get;set;}

	private float timeLeft;

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();

		var technology = GameRoot.Instance.TechnologyDataManager.GetTechnologyData (TechnologyName.Fantom);
		this.timeLeft = technology.values [0];

		var position = this.transform.position;
		float sqrRange = this.range * this.range;
		// Matches characters whose AI type includes the CreepsObjectsCarrier flag and that lie
		// within range by squared distance.
		var creepGenerators = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters (x => 
			(x.AgentAI.AIType & AIType.CreepsObjectsCarrier) != 0 && (x.Position - position).sqrMagnitude <= sqrRange);
		ICharacter targetGenerator = null;
		if (creepGenerators.Count != 0) {
			targetGenerator = creepGenerators.Min (x => (x.Position - position).sqrMagnitude);
		}

		Quaternion rotation = Quaternion.identity;
		if (targetGenerator != null)
		{
			// The vertical component is dropped so the fantom turns only around the up axis.
			var dir = Vector3.Scale(targetGenerator.Position - position, new Vector3(1f, 0, 1f)).normalized;
			rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		IQuaternion rot = new QuaternionWrapper (rotation);
		IVector3 pos = new Vector3Wrapper (position);
		CharacterCreationData charData = new CharacterCreationData ();
		charData.CharacterType = CharacterType.MimsFantom;
		CreateCharecterMessage msg = new CreateCharecterMessage (charData, pos, rot, FantomCreated);
		Messenger.Broadcast (MessangerMessage.CreateCharacter, msg);
	}

	private void FantomCreated(ICharacter fantom)
	{
		this.Fantom = fantom;
	}

	protected override void OnUpdate (float dTime)
	{
		base.OnUpdate (dTime);

		if (IsActionTaken) {
			this.timeLeft -= Time.deltaTime;
			if (timeLeft <= 0) {
				if (this.Fantom != null && !this.Fantom.IsDestroyed) {
					// Setting health to zero ends the fantom. If it was never reported or is
					// already destroyed, only the spell object goes.
					this.Fantom.CharacterModel.Health = 0;
				}
				ObjectUtils.Destroy (gameObject);
			}
		}
	}
}
