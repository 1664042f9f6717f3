using System.IO;
using UnityEngine;

/// <summary>
/// On its key, saves the level's objects to levelDataFileName as the XML that DeserializeLevelDataComponent loads.
/// </summary>
public class SerializeLevelDataOnKeyPressedComponent : MonoBehaviour
{

	/// <summary>
	/// Key that triggers level serialization; defaults to Tab.
	/// </summary>
	public KeyCode key = KeyCode.Tab;
	public string levelDataFileName = "LevelData.xml";

	void Update()
	{
		if (Input.GetKeyDown(key))
		{
			File.WriteAllText(levelDataFileName, GameRoot.Instance.LevelDataSerializersManager.Serialize());
		}
	}
}
