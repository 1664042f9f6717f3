/*
 * At Start, finds the FreeGameModeData among LevelLoader.Arguments and activates the objects only
 * when its GameType equals the configured gameType. It throws when the arguments or that data are
 * missing.
 */
using UnityEngine;
using System;

public class ActivateOnFreeGameModeGameTypeComponent : MonoBehaviour 
{
    // INTERFACE -----------------------------------------------------------

	public string gameType = "SurvivalEasy";
    public GameObjectsActivation activate;

    // MONO ----------------------------------------------------------------

    void Start () 
    {
        if(LevelLoader.Arguments == null)
			throw new GameException("Missing 'FreeGameModeData' argument in LevelLoader.Argument");

		int freeGameModeDataArgument = Array.FindIndex(LevelLoader.Arguments, x => x is FreeGameModeData);
		if(freeGameModeDataArgument < 0)
			throw new GameException("Missing 'FreeGameModeData' argument in LevelLoader.Argument");

		FreeGameModeData data = LevelLoader.Arguments[freeGameModeDataArgument] as FreeGameModeData;
		// This is plain string equality, so case and spacing must match exactly, and on a mismatch
		// nothing is toggled.
		if(gameType == data.GameType)
		{
			activate.Activate();
        }
    }
}
