/*
 * Shows the combined charge of all accumulators as a progress fraction, recomputed on each
 * LateUpdate call from the game's structure collection.
 */
using UnityEngine;

public class ElectricityAccumulationGUIModel : BaseControlGUIModel
{
	public ElectricityAccumulationGUIModel()
	{
		SimpleProgress = new SimpleProgress();
        ProgressBasedProgressBinding Binding = new ProgressBasedProgressBinding(SimpleProgress);
		Bindings.Add(Binding);
	}
	
	private SimpleProgress SimpleProgress
	{
		get;
		set;
	}
    
    public void LateUpdate(float dTime)
    {
        IAccumulator[] AccumulatorStructs = GameRoot.Instance.StructuresCollection.GetAccumulators();

        float CurrentEnergy = 0f;
        float MaxEnergy = 0f;
        
        foreach(IAccumulator accumulator in AccumulatorStructs)
	    {
		    MaxEnergy += accumulator.MaxEnergy;
            CurrentEnergy += accumulator.CurrentEnergy;
	    }

        // Zero capacity yields 0 instead of dividing by zero; for example, 75 stored out of 150
        // gives 0.5.
        SimpleProgress.ProgressValue = MaxEnergy == 0 ? 0 : CurrentEnergy / MaxEnergy;
    }
}
