/*
 * Keeps the energy requests, sums their needs and shares out energy, with each request getting at
 * most its Amount.
 */
using System.Collections.Generic;

public class EnergyRequestsManager : IEnergyRequestsManager {
	#region IEnergyReqeustsManager implementation
	public void AddRequest (IEnergyRequest request)
	{
		energyRequests.Add(request);
	}
	
	public bool RemoveRequest (IEnergyRequest request)
	{
		return energyRequests.Remove(request);
	}
	
	public int GetCurrentEnergyNeeds ()
	{
		int needs = 0;
		for (int i = 0; i < energyRequests.Count; i++)
		{
			needs += energyRequests[i].Amount;
		}
		
		return needs;
	}
	
	public void ConsumeEnergy (int amount)
	{
		bool finished = false;
		// At most two passes: the first runs from lastIndex down to 0, then, if energy remains,
		// the second runs from the end down, and any leftover is dropped. E.g. lastIndex 0,
		// requests 5, 8, 3 and energy 10: index 0 takes 5, index 2 takes 3 and index 1 takes 2.
		while (amount > 0)
		{
			if (lastIndex < 0 || lastIndex > energyRequests.Count - 1) 
			{
				lastIndex = energyRequests.Count - 1;
			}
			
			for (int i = lastIndex; i >= 0; i--) 
			{
				IEnergyRequest request = energyRequests[i];
				int toConsume = request.Amount;
				if (toConsume < 0)
				{
					throw new GameException("Requested energy consumption amount cannot be negative!");
				}

				if (toConsume > amount)
				{
					toConsume = amount;
				}

				amount -= toConsume;

				request.EnergyConsumer.ConsumeEnergy(toConsume);
				lastIndex = i;
				lastIndex--;

				if (amount == 0)
				{
					break;
				}
			}
			
			if (finished)
			{
				break;
			}
			
			finished = true;
		}
	}
	#endregion
	
	private int lastIndex = 0;

	private List<IEnergyRequest> energyRequests = new List<IEnergyRequest>();
}
