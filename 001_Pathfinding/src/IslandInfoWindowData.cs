/*
 * Carries the data for the island info window: average wind strength plus predator and pest lists.
 * Both lists are required, and a null one throws ArgumentNullException. The lists are stored by
 * reference, so later changes made by the caller show through.
 */
using System.Collections.Generic;

public class IslandInfoWindowData : IIslandInfoWindowData
{
	public IslandInfoWindowData(float averageWindStrength, List<IslandInfoWindowData_AnimalRange> predatorsData, List<IslandInfoWindowData_AnimalRange> pestsData)
	{
		if(predatorsData == null)
		{
			throw new System.ArgumentNullException("predatorsData");
		}
		PredatorsData = predatorsData;

		if(pestsData == null)
		{
			throw new System.ArgumentNullException("pestsData");
		}
		PestsData = pestsData;

		AverageWindStrength = averageWindStrength;
	}

	public float AverageWindStrength
	{
		get;
		protected set;
	}
	
	public List<IslandInfoWindowData_AnimalRange> PredatorsData
	{
		get;
		protected set;
	}
	public List<IslandInfoWindowData_AnimalRange> PestsData
	{
		get;
		protected set;
	}
}
