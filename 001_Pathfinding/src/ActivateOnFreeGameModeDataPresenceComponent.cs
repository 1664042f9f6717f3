/*
 * Applies one of two activation pairs once at Start, depending on whether LevelLoader.Arguments
 * holds a FreeGameModeData instance. Nothing reruns the check if the arguments change later.
 */
using System;
using UnityEngine;

public class ActivateOnFreeGameModeDataPresenceComponent : MonoBehaviour
{
	public GameObjectsActivation activateOnFreeGameModeDataPresent;
	public GameObjectsActivation deactivateOnFreeGameModeDataPresent;

	public GameObjectsActivation activateOnFreeGameModeDataNotPresent;
	public GameObjectsActivation deactivateOnFreeGameModeDataNotPresent;

	void Start ()
	{
		// A null argument array counts as absent because it yields index -1, so the not-present
		// pair runs instead of failing.
		int freeGameModeDataArgument = LevelLoader.Arguments == null ? -1 : Array.FindIndex(LevelLoader.Arguments, x => x is FreeGameModeData);
		bool freeGameModeDataArgumentExists = freeGameModeDataArgument >= 0;		

		if(freeGameModeDataArgumentExists)
		{
			activateOnFreeGameModeDataPresent.Activate();
			deactivateOnFreeGameModeDataPresent.Deactivate();
		}
		else
		{
			activateOnFreeGameModeDataNotPresent.Activate();
			deactivateOnFreeGameModeDataNotPresent.Deactivate();
		}
	}
}
