/*
 * Serializable group of game objects switched on or off together; SetActive forwards to Activate
 * or Deactivate, and a null array or null entries are skipped.
 */
using System;
using UnityEngine;


	[Serializable]
	public class GameObjectsActivation
	{
		
		public GameObject[] objects;


		//============================
		// API
		//============================

		public void SetActive(bool state)
		{
			if (state)
				Activate();
			else
				Deactivate();
		}

		public void Activate()
		{
			if (objects == null)
				return;

			foreach(var o in objects)
			{
				if (o != null)
					o.SetActive(true);
			}
		}

		public void Deactivate()
		{
			if (objects == null)
				return;
			
			foreach(var o in objects)
			{
				if (o != null)
					o.SetActive(false);
			}
		}
	}
