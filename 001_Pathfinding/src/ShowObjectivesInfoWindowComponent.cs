using UnityEngine;
using System;
using System.Collections;

public class ShowObjectivesInfoWindowComponent : MonoBehaviour
{
    /// <summary>
    /// Opens the objectives info window one frame after Start by triggering its GUI model action, so
    /// the objectives text is built in a running frame before the window pauses the game.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;

        GUIModel guiModel;

        // Lookup key is the enum member's name, so renaming the member breaks the lookup.
        if (!GameRoot.Instance.GUIModelsManager.TryGetModel(System.Enum.GetName(typeof(GameGUIModels), GameGUIModels.ObjectivesInfoWindowOpen), out guiModel))
        {
			throw new GameException("missing GUIModel for " + GameGUIModels.ObjectivesInfoWindowOpen);
        }
        IActionBinding actionBinding = guiModel.GetBinding<IActionBinding>();
        if (actionBinding == null)
        {
            throw new NullReferenceException("IActionBinding");
        }
        actionBinding.DoAction();

    }
}
