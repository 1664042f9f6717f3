/*
 * Chooses behaviors for agents by running a list of resolvers, throttled per agent. A
 * LastUpdateData record attached to the agent's character holds the time of its last full pass.
 * Between passes only the first resolver is consulted. Once the interval has elapsed, or when the
 * agent has no behavior, every resolver is tried from the last added back to the first until one
 * reports success.
 */
using UnityEngine;
using System.Collections.Generic;

public class BehaviorManager : IBehaviorManager
{
	private const float TIME_TO_UPDATE_INTERVAL = 0.3f;

	public BehaviorManager()
    {
		BehaviorResolvers = new List<IBehaviorResolver>();
		
		BehaviorResolvers.Add (new DefaultBehaviorResolver());
		BehaviorResolvers.Add (new PredatorsBehaviorResolver());
		BehaviorResolvers.Add (new PestsBehaviorResolver());
		BehaviorResolvers.Add (new HerdBehaviorResolver());
		BehaviorResolvers.Add (new GuardiansBehaviorResolver());
		BehaviorResolvers.Add (new WorkersBehaviorResolver());
    }

	#region IBehaviorManager members
	public List<IBehaviorResolver> BehaviorResolvers { get; protected set; }
	public void ResolveBehaviorForAgent(IAgentAI agent)
	{
		bool increaseTimer = true;
		float currentTime = Time.time;
		LastUpdateData lastUpdate;

		if (!agent.Character.TryGetAssociatedData<LastUpdateData> (typeof(LastUpdateData), out lastUpdate))
		{
			lastUpdate = new LastUpdateData ();
			// A new agent's first full pass is pushed back by a random fraction of the interval,
			// which spreads agents out. For example, a random value of 0.5 at time 10 stores
			// 10.15, so the next full pass comes at 10.45 or later.
			lastUpdate.lastUpdateTime = currentTime + Random.value * TIME_TO_UPDATE_INTERVAL;
			agent.Character.AddAssociatedData (typeof(LastUpdateData), lastUpdate);
		}
		else if (currentTime - lastUpdate.lastUpdateTime >= TIME_TO_UPDATE_INTERVAL)
		{
			// The next interval starts now, e.g. a pass at 1.4 gives the next one at 1.7.
			lastUpdate.lastUpdateTime = currentTime;
			increaseTimer = false;
		}

		if (agent.Behavior == null)
			increaseTimer = false;

		if (increaseTimer)
		{
			// Between full passes only index 0 runs, which is the DefaultBehaviorResolver added
			// first. Its threat check therefore still applies on every call.
			IBehaviorResolver r = BehaviorResolvers[0];
			if (r.IsProperResolverForAgent (agent))
			{
				r.ResolveAgentBehavior(agent);
			}
			return;
		}

		// Walking backwards gives the later-added, more specific resolvers priority, and the
		// default resolver at index 0 is tried last.
		for (int i = BehaviorResolvers.Count - 1; i >= 0; --i)
		{
			IBehaviorResolver resolver = BehaviorResolvers[i];

			if (resolver.IsProperResolverForAgent(agent))
			{
				if (resolver.ResolveAgentBehavior(agent))
				{
					return;
				}
			}
		}
	}
	#endregion

	public class LastUpdateData
	{
		public float lastUpdateTime;
	}
}
