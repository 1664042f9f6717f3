/*
 * Collects fruit and animal smells announced through Messenger messages into two lists. On each
 * Update call it advances every smell, drops expired ones and publishes the totals as FruitsSmell
 * and AnimalsSmell. Each total is also turned into a 0–1 progress value against a configured
 * maximum, which the constructor binds to the GUI models registered as FruitsSmellProgress and
 * AnimalsSmellProgress. Nothing here calls Update: an owner must call it each frame, and until the
 * first call the totals and progress keep their initial values.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmellManager : ISmellManager
{
	#region ISmellManager implementation

	public IValueObject<float> MaxFruitsSmellIndicatorValue
	{
		get
		{
			return maxFruitsSmellIndicatorValue;
		}
	}
	
	public IValueObject<float> MaxAnimalsSmellIndicatorValue
	{
		get
		{
			return maxAnimalsSmellIndicatorValue;
		}
	}

	public IValueObject<float> FruitsSmell {
		get {
			return fruitsSmell;
		}
	}
	
	public IValueObject<float> AnimalsSmell {
		get {
			return animalsSmell;
		}
	}
	
	public IProgress FruitsSmellIndicatorProgress
	{
		get
		{
			return fruitsSmellIndicatorProgress;
		}
	}
	
	public IProgress AnimalsSmellIndicatorProgress
	{
		get
		{
			return animalsSmellIndicatorProgress;
		}
	}
	#endregion

	private IValueObject<float> maxFruitsSmellIndicatorValue;

	private IValueObject<float> maxAnimalsSmellIndicatorValue;

	private ValueObject<float> fruitsSmell;

	private ValueObject<float> animalsSmell;

	private SimpleProgress fruitsSmellIndicatorProgress = new SimpleProgress();

	private SimpleProgress animalsSmellIndicatorProgress = new SimpleProgress();

	private ConsciousCollection<ISmell> fruitsSmellList = new ConsciousCollection<ISmell>();

	private ConsciousCollection<ISmell> animalsSmellList = new ConsciousCollection<ISmell>();

	public SmellManager()
	{
		// The maxima are seeded from Config below; Update rereads them on every call, so a later
		// change applies on the next call.
		maxFruitsSmellIndicatorValue = new ValueObject<float>(this, false);
		maxAnimalsSmellIndicatorValue = new ValueObject<float>(this, false);

		fruitsSmell = new ValueObject<float>(this, true);
		animalsSmell = new ValueObject<float>(this, true);

		MaxFruitsSmellIndicatorValue.Value = GameRoot.Instance.Config.MaxFruitsSmellIndicatorValue;
		MaxAnimalsSmellIndicatorValue.Value = GameRoot.Instance.Config.MaxAnimalsSmellIndicatorValue;

		Messenger.AddListener<SmellAppearedMessage>(MessangerMessage.AnimalSmellAppeared, AnimalSmellAppeared);
		Messenger.AddListener<SmellAppearedMessage>(MessangerMessage.FruitSmellAppeared, FruitSmellAppeared);

		ProgressBasedProgressBinding fruitsProgressBinding = new ProgressBasedProgressBinding(FruitsSmellIndicatorProgress);
		ProgressBasedProgressBinding animalsProgressBinding = new ProgressBasedProgressBinding(AnimalsSmellIndicatorProgress);

		BaseControlGUIModel fruitsBinding = new BaseControlGUIModel();
		fruitsBinding.Bindings.Add(fruitsProgressBinding);

		BaseControlGUIModel animalsBinding = new BaseControlGUIModel();
		animalsBinding.Bindings.Add(animalsProgressBinding);

		GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.FruitsSmellProgress, fruitsBinding);
		GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.AnimalsSmellProgress, animalsBinding);
	}

	private void AnimalSmellAppeared(SmellAppearedMessage message)
	{
		animalsSmellList.Add(message.Smell);
	}

	private void FruitSmellAppeared(SmellAppearedMessage message)
	{
		fruitsSmellList.Add(message.Smell);
	}

	public void Update(float dTime)
	{
		fruitsSmell.SetByPassReadOnly(UpdateSmellListForSmellSum(fruitsSmellList, dTime));
		animalsSmell.SetByPassReadOnly(UpdateSmellListForSmellSum(animalsSmellList, dTime));

		// Totals are scaled by the maximum and clamped: 5 of 20 gives 0.25 and 30 of 20 gives 1,
		// while a maximum of 0 gives 0 instead of dividing by zero.
		fruitsSmellIndicatorProgress.ProgressValue = Mathf.Clamp01(MaxFruitsSmellIndicatorValue.Value == 0 ? 0 : fruitsSmell.Value / MaxFruitsSmellIndicatorValue.Value);
		animalsSmellIndicatorProgress.ProgressValue = Mathf.Clamp01(MaxAnimalsSmellIndicatorValue.Value == 0 ? 0 : animalsSmell.Value / MaxAnimalsSmellIndicatorValue.Value);
	}

	private float UpdateSmellListForSmellSum(IList<ISmell> smellList, float dTime)
	{
		float sum = 0;

		// Iterating backward lets RemoveAt drop a smell without skipping the next one. Each smell
		// is updated before the check, so one that expires this frame adds nothing to the sum.
		for (int i = smellList.Count - 1; i >= 0; i--)
		{
			ISmell smell = smellList[i];
			smell.Update(dTime);
			if (smell.IsDestroyed)
			{
				smellList.RemoveAt(i);
			}
			else
			{
				sum += smell.Value;
			}
		}

		return sum;
	}
}
