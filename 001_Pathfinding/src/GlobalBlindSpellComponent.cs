/*
 * Blinds every enabled character matching targetCharacters, wherever it is, for blindDuration with
 * blindValue. It attaches blindingEffect to each blinded character, then destroys the spell object
 * in the same call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBlindSpellComponent : BaseSpellComponent 
{
	public CharacterPredicatesCollection targetCharacters;
	public float blindValue = 0;
	public GameObject blindingEffect;
	public float blindDuration = 2;
	

	protected override void OnAwake ()
	{
		base.OnAwake ();
	}

	protected override void OnTakeAction ()
	{
		base.OnTakeAction ();
		ICharactersRelationsManager relationsManager = GameRoot.Instance.CharactersRelationsManager;
		List<ICharacter> characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters (delegate(ICharacter obj) 
			{
				return obj.Enabled && targetCharacters.Result(obj);
			});
		foreach (ICharacter character in characters)
		{
			BlindSpellTargetComponent blindSpellTargetComponent = ObjectUtils.FindComponentDown<BlindSpellTargetComponent>(character.AgentRoot.transform);
			// Characters without a blind target component, or whose component has no target, are
			// skipped and get no effect.
			if(blindSpellTargetComponent == null || blindSpellTargetComponent.BlindSpellTarget == null)
			{
				continue;
			}
			blindSpellTargetComponent.BlindSpellTarget.Blind(new BlindSpellData(blindDuration, blindValue));

			if(blindingEffect != null)
			{ 
				GameObject blindingGameObject = Instantiate(blindingEffect, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
				// Setting parent keeps the world position, so the local position is reset
				// afterwards to put the effect at the agent root's origin.
				blindingGameObject.transform.parent = character.AgentRoot.transform;
				blindingGameObject.transform.localPosition = Vector3.zero;
			}
		}
		ObjectUtils.Destroy(gameObject);
	}
}
