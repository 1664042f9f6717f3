/*
 * Scrolls credit lines from a begin transform to an end transform. Lines come from text or, when
 * textKey is set, from the text manager. They are split at line breaks and spawned one per
 * interval as prefab instances with a TextMesh. Each frame moves every spawned line along a curve
 * over movementDuration seconds and destroys it on arrival. After the last line the sequence
 * starts over, and disabling destroys all lines and resets to the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CreditsComponent : MonoBehaviour
{
	/// <summary>
	/// Pairs a spawned text object with the seconds it has been moving.
	/// </summary>
	public class SpawnedTextData
	{
		public SpawnedTextData (GameObject textObject)
		{
			this.TextObject = textObject;
		}

		public GameObject TextObject {
			get;
			protected set;
		}

		public float Time {
			get;
			set;
		}
	}
	
	public GameObject textPrefab;
	public string text = "Line1\nline2\nline3";
	public string textKey = string.Empty;
	public Transform beginTransform;
	public Transform endTransform;
	public float spawnTextIntervalTime = 1f;
	public float movementDuration = 10f;
	public AnimationCurve beginToEndTransitionCurve = AnimationCurve.Linear (0f, 0f, 1f, 1f);
	
	private int nextSpawnIndex;
	
	private string[] TextLines { get; set; }

	private List<SpawnedTextData> SpawnedTextDataList { get; set; }

	private Interval SpawnTextInterval { get; set; }
	
	
	
	private void Awake ()
	{
		if (textPrefab == null) {
			throw new NullReferenceException ("textPrefab");
		}
		if (beginTransform == null) {
			throw new NullReferenceException ("beginTransform");
		}
		if (endTransform == null) {
			throw new NullReferenceException ("endTransform");
		}
		SpawnedTextDataList = new List<SpawnedTextData> ();
		// The interval length is read once here, so later edits of spawnTextIntervalTime have no
		// effect.
		SpawnTextInterval = new Interval (spawnTextIntervalTime);
	}

	private void Start ()
	{
		if (!string.IsNullOrEmpty (textKey)) {
			text = GameRoot.Instance.TextManager.GetText (textKey);
		}
		var list = new List<string> ();
		using(var stringReader = new StringReader (text)) {
			string line;
			while ((line = stringReader.ReadLine()) != null) {
				list.Add (line);
			}
		}
		TextLines = list.ToArray ();
	}

	/// <summary>
	/// Closing the credits clears their lines, so the next enable restarts from the first line.
	/// </summary>
	private void OnDisable ()
	{
		foreach (var data in SpawnedTextDataList) {
			ObjectUtils.Destroy (data.TextObject);
		}
		this.SpawnedTextDataList.Clear ();
		nextSpawnIndex = 0;
	}
	
	private void Update ()
	{
		var deltaTime = Time.deltaTime;
		if (deltaTime == 0f) {
			// when paused
			return;
		}
		// A positive result from Interval.Update is taken as an elapsed interval; at most one line
		// is spawned per frame.
		if (SpawnTextInterval.Update (deltaTime) > 0) {
			AddAdditionalText ();
		}
		var beginPosition = beginTransform.position;
		var endPosition = endTransform.position;
		// Iterates backwards so that RemoveAt does not skip the next entry.
		for (int index = this.SpawnedTextDataList.Count - 1; index >= 0; index--) {
			var data = this.SpawnedTextDataList [index];
			data.Time += deltaTime;
			// Example: a movementDuration of 10 and a Time of 2.5 give an interpolate of 0.25,
			// which the curve maps to the blend factor between begin and end.
			var interpolate = Mathf.Clamp01 (data.Time / this.movementDuration);
			var transitionTime = this.beginToEndTransitionCurve.Evaluate (interpolate);
			var newPosition = beginPosition * (1 - transitionTime) + endPosition * transitionTime;
			data.TextObject.transform.position = newPosition;
			if (interpolate >= 1f) {
				ObjectUtils.Destroy (data.TextObject);
				this.SpawnedTextDataList.RemoveAt (index);
			}
		}
	}

	private void AddAdditionalText ()
	{
		if (TextLines.Length == 0) {
			// no lines to spawn
			return;
		}
		if (nextSpawnIndex >= TextLines.Length) {
			// circular spawn
			nextSpawnIndex = 0;
		}
		
		// Evaluating the curve at 0 places the new line where its movement will start, even if the
		// curve does not begin at 0.
		float transitionTime = this.beginToEndTransitionCurve.Evaluate (0f);
		var spawnPosition = beginTransform.position * (1 - transitionTime) + endTransform.position * transitionTime;
		
		var textObject = GameObject.Instantiate (this.textPrefab, spawnPosition, Quaternion.identity) as GameObject;
		var textMesh = textObject.SafeGetComponent<TextMesh> ();
		textMesh.text = TextLines [nextSpawnIndex];
		SpawnedTextDataList.Add (new SpawnedTextData (textObject));
		nextSpawnIndex++;
	}
}
