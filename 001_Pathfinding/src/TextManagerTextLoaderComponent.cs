/*
 * Fills the text manager in Awake from XML text assets. It uses either the forced asset alone, or
 * every entry whose culture name equals the configured language. Each asset is deserialized as an
 * array of key and text pairs, and each pair is added unless its key is empty or already present.
 * Throws GameException when no asset matches or an asset cannot be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class TextManagerTextLoaderComponent : MonoBehaviour
{
	[Serializable]
	public class LocalizationData
	{
		public string languageCultureName;
		public TextAsset textsDataFile;
	}
	
	public TextAsset forcedTextsDataAsset;
	public LocalizationData[] textsDataAssets;
	
	private ITextManager TextManager { get; set; }
	
	private void Awake ()
	{
		TextManager = GameRoot.Instance.TextManager;
		var textsDataLoadList = new List<TextAsset> ();
		var languageCultureName = GameConfig.ConfigData.LanguageCultureName;
		if (forcedTextsDataAsset != null) {
			Debug.LogWarning ("forcedTextsDataFile was loaded. If it was not intended set it's value to null.");
			textsDataLoadList.Add (forcedTextsDataAsset);
		} else {
			foreach (var entry in textsDataAssets) {
				// An empty culture name only warns; such an entry still loads if the configured
				// name is also empty.
				if (entry.languageCultureName == String.Empty) {
					Debug.LogWarning ("Empty LanguageCultureName.");
				}
				if (entry.textsDataFile == null) {
					Debug.LogWarning ("Missing textsDataFile.");
					continue;
				}
				// Several entries with the same culture are all loaded, in array order.
				if (languageCultureName == entry.languageCultureName) {
					textsDataLoadList.Add (entry.textsDataFile);
				}
			}
		}
		if (textsDataLoadList.Count == 0) {
			throw new GameException ("No text asset for languageCultureName: " + languageCultureName);
		}
		foreach (var textsDataFile in textsDataLoadList) {
			LoadTextFile (textsDataFile);
		}
	}

	private void LoadTextFile (TextAsset textsDataFile)
	{
		try {
			var serializer = new XmlSerializer (typeof(TextData[]));
			using(var reader = new StringReader (textsDataFile.text)) {
				var textDatas = serializer.Deserialize (reader) as TextData[];
				for (int textDataIndex = 0; textDataIndex < textDatas.Length; textDataIndex++) {
					var textData = textDatas [textDataIndex];
					if (String.IsNullOrEmpty (textData.Key)) {
						continue;
					}
					// Duplicate keys are logged and skipped, so the text already stored keeps the
					// key.
					if (TextManager.ContainsKey (textData.Key)) {
						Debug.LogException (new GameException ("Already contais key of name: " + textData.Key + " item index: " + textDataIndex), this);
					} else {
						TextManager.AddText (textData.Key, textData.Text);
					}
				}
			}
		} catch (Exception ex) {
			// Any failure, including one thrown inside the loop, is rethrown wrapped with the
			// asset name.
			throw new GameException ("Exception in TextAsset '" + textsDataFile.name + "' when deserializing content as XML.", ex);
		}
	}
}
