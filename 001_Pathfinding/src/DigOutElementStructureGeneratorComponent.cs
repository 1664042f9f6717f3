/*
 * Turns a controllable construction yard into a dig site. Builder work seconds raise elementToDig
 * from lowPosition toward highPosition, and reaching mimsSecondsToComplete completes the operation
 * and can broadcast a named condition. When no work arrives for a second, Update drains the
 * seconds so the element sinks back. An on/off orders-menu toggle controls whether the yard
 * accepts builders. Ground particles emit while digging or sinking is under way.
 * OnGenerateStructureData must run before Start, which uses Structure and the yard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DigOutElementStructureGeneratorComponent : ControlableConstructionYardStructureGeneratorComponent 
{
	public Transform elementToDig;
	
	public Transform highPosition;
	public Transform lowPosition;

	public Transform groundEffect;

	public float mimsSecondsToComplete = 10.0f;
	/// <summary>
	/// Seconds removed per real second once no work has arrived for TimeLeftTillDescending.
	/// </summary>
	public float mimsSecondsReductionPerSecond = 0.5f;
	public string operationCompletedConditionName;

	private bool Completed { get; set; }
	
	private float TimeLeftToDisableGroundParticle { get; set; }
	private float TimeLeftTillDescending { get; set; }

	/// <summary>
	/// When true, work seconds are ignored while any construction cell is still free.
	/// </summary>
	private bool addSecondsWhenAllSpotsEngaged=false;

	public event EventHandler<ValueChangedEventArgs<bool>> IsWorkingChanged;

	private ValueObject<bool> GroundEffectEnabled { get; set; }

	private OrdersMenuModelProvider ordersMenuModelProvider;

	private Vector3 elementShiftVelocity = Vector3.zero;

	public bool IsWorking
	{
		get { return IsWorkingGUIModel.IsOn; }
	}

	private OnOffControlGUIModel IsWorkingGUIModel { get; set; }
	
	private IOrdersMenuModel MainOrdersMenuModel { get; set; }
	
	protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
	{
		if(elementToDig==null)
			throw new NullReferenceException("elementToDig");

		if (highPosition == null)
			throw new NullReferenceException("highPosition");
		
		if (lowPosition == null)
			throw new NullReferenceException("lowPosition");

		GroundEffectEnabled = new ValueObject<bool>(this, false);
		GroundEffectEnabled.ValueChanged += GroundEffect_ValueChanged;
		// Applies the initial off state to the particles before any work arrives.
		UpdateGroundParticleEffectState();

		// The base call creates DelegatedConstructionYard, so the availability delegate can only
		// be set after it.
		IStructure structure = base.OnGenerateStructureData(gameObject, orientation, prebuildData);

		DelegatedConstructionYard.IsAvailableForConstructionDelegate = delegate { return IsWorking && !Completed; };

		IsWorkingGUIModel = new OnOffControlGUIModel();
		IsWorkingGUIModel.OnOffBinding.IsOnChanged += IsWorkingOnOffIsOn_Changed;
		// The site starts switched on, so builders are accepted right away.
		IsWorkingGUIModel.IsOn = true;

		return structure;
	}

	private void Start()
	{
		ordersMenuModelProvider = new OrdersMenuModelProvider(Structure);
		DelegatedConstructionYard.SetOrdersMenuModelProvider(ordersMenuModelProvider);

		RecreateOrdersMenus();
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
		Structure.OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;
	}
	
	private void GroundEffect_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
	{
		UpdateGroundParticleEffectState();
	}
	
	private void UpdateGroundParticleEffectState()
	{
		List<ParticleSystem> particles = new List<ParticleSystem>();
		ObjectUtils.FindComponentsDown(groundEffect, particles);
		foreach (ParticleSystem particle in particles)
			particle.enableEmission = GroundEffectEnabled.Value;
	}
	
	private void Update()
	{
		float delatTime = Time.deltaTime;

		TimeLeftToDisableGroundParticle -= delatTime;
		// Each work tick resets the timer to 1, so emission stops about one second after the last
		// work or drain step.
		GroundEffectEnabled.Value = TimeLeftToDisableGroundParticle > 0;

		TimeLeftTillDescending -= delatTime;
		// Draining example: at 0.5 per second and a 0.02 s frame, 0.01 is removed per frame. When
		// less than that remains, the seconds go to exactly 0.
		if(CurrentConstructionSeconds > 0 && !Completed && TimeLeftTillDescending <=0)
		{
			float toShift = mimsSecondsReductionPerSecond*delatTime;
			if(toShift < CurrentConstructionSeconds)
			{
				CurrentConstructionSeconds -= toShift;
				// Keeps particles emitting while the element is sinking.
				TimeLeftToDisableGroundParticle = 1;
			}
			else
			{
				CurrentConstructionSeconds = 0;
			}
		}

		// After completion the element keeps moving until it sits exactly at highPosition.
		if(!Completed || elementToDig.position != highPosition.position)
		{
			UpdateDigging();
		}
	}

	protected override bool OnHasFreeCells()
	{
		// A completed or switched-off site reports no free cells, so no new builders are taken.
		if(Completed || !IsWorking)
			return false;
		return base.OnHasFreeCells();
	}

	protected override bool OnAddConstructionSeconds(float seconds)
	{
		if(addSecondsWhenAllSpotsEngaged && HasFreeCells())
		{
			return true;
		}

		base.OnAddConstructionSeconds(seconds);
		
		// Every accepted work tick holds off both particle shutdown and draining for one second.
		TimeLeftToDisableGroundParticle = 1f;
		TimeLeftTillDescending = 1f;
		
		UpdateDigging();


		// Returns false on the call that completes the dig, and true otherwise.
		if(CurrentConstructionSeconds >= mimsSecondsToComplete)
		{
			OpperationCompleted();
			return false;
		}

		return true;
	}

	private void UpdateDigging()
	{
		// Example: 4 of 10 seconds gives t = 0.4, a target 60% of the way low and 40% high.
		// SmoothDamp eases toward it with a smooth time of 1, carrying elementShiftVelocity
		// between frames.
		float t = Mathf.Clamp01(CurrentConstructionSeconds/mimsSecondsToComplete);
		Vector3 position = (lowPosition.position)*(1-t) + (highPosition.position)*t;

		position = Vector3.SmoothDamp(elementToDig.transform.position,position,ref elementShiftVelocity, 1);

		elementToDig.position = position;
	}
	
	private void IsWorkingOnOffIsOn_Changed (object sender, ValueChangedEventArgs<bool> e)
	{
		if (IsWorkingChanged != null)
		{
			IsWorkingChanged(this, new ValueChangedEventArgs<bool>(e.Value));
		}
	}

	/// <summary>
	/// Whenever the provider resets, the main menu is put back.
	/// </summary>
	private void OrdersMenuModelProvider_Reseted (object sender, EventArgs args)
	{
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		OrdersMenuModel menuModel = new OrdersMenuModel();
		string format = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		menuModel.Add(new StructuresCaptionOrdersMenuItem(Structure));
		menuModel.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsWorkingGUIModel));
		
		menuModel.Add(new CancelButtonOrdersMenuItem());

		return menuModel;
	}
	
	/// <summary>
	/// Destroys the previous menu model before building a replacement.
	/// </summary>
	private void RecreateOrdersMenus()
	{
		if(MainOrdersMenuModel!=null)
			MainOrdersMenuModel.Destroy();
		MainOrdersMenuModel = CreateMainOrdersMenuModel();
		
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	private void OpperationCompleted()
	{
		Completed = true;
		
		// With an empty name, completion only sets the flag and broadcasts nothing.
		if (!string.IsNullOrEmpty(operationCompletedConditionName))
		{
			Messenger.Broadcast(MessangerMessage.NamedConditionCompleted, new NamedConditionMessage(operationCompletedConditionName));
		}
	}
}
