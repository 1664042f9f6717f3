/*
 * Opens the island info window once at Start by finding the GUI model registered under the
 * IslandInfoWindowOpen enum name and invoking its action binding, throwing if either is missing.
 */
using UnityEngine;
using System;

public class ShowIslandInfoWindowComponent : MonoBehaviour
{
	

	void Start ()
    {
        GUIModel guiModel;

        if (!GameRoot.Instance.GUIModelsManager.TryGetModel(System.Enum.GetName(typeof(GameGUIModels), GameGUIModels.IslandInfoWindowOpen), out guiModel))
        {
            throw new GameException("missing GUIModel for " + GameGUIModels.IslandInfoWindowOpen);
        }
        IActionBinding actionBinding = guiModel.GetBinding<IActionBinding>();
        if (actionBinding == null)
        {
            throw new NullReferenceException("IActionBinding");
        }
        actionBinding.DoAction();
	
	}
}
