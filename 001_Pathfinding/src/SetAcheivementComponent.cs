/*
 * In Start, when the Steam API is initialized, sets and stores the achievement named
 * achievmentName if it is not already unlocked, and logs when it cannot be found or set.
 */
using UnityEngine;
using Steamworks;

public class SetAcheivementComponent : MonoBehaviour
{	
	public string achievmentName = "HELLO_WORLD";
	
	private void Start()
	{
		if(SteamAPI.IsInitialized)
		{
			bool ac;
			if(SteamUserStats.GetAchievement(achievmentName, out ac) == false)
			{
				Debug.Log(string.Format("Achievement {0} not found!", achievmentName));
				return;
			}

			if(ac == false)
			{
				if(SteamUserStats.SetAchievement(achievmentName) == false)
				{
					Debug.Log(string.Format("Achievement {0} could not be set!", achievmentName));
				}
				else
				{
					SteamUserStats.StoreStats();
				}
			}

		}
	}
}
