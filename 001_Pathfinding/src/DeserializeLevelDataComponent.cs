/*
 * At Start, passes the assigned level data asset's text to the level-data serializer manager,
 * skipping a missing or empty asset.
 */
using UnityEngine;

public class DeserializeLevelDataComponent : MonoBehaviour {

	public TextAsset levelDataFile;

	void Start () {
		string serializedLevelData = string.Empty;
		if (levelDataFile != null)
		{
			serializedLevelData = levelDataFile.text;
		}
		if (!string.IsNullOrEmpty(serializedLevelData))
		{
			GameRoot.Instance.LevelDataSerializersManager.Deserialize(serializedLevelData);
		}

	}

}
