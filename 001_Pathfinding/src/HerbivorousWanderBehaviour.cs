/*
 * Alternates an agent between two timed phases. In the first it wanders through an inner
 * WanderBehavior; in the second a Navigator heads toward a random fruit of one of its food types.
 * Each phase lasts as long as the character model's time for it, after which its helper is ended
 * and the other phase begins. A missing fruit or a failed navigator update cuts the food phase
 * short. The behavior never finishes by itself, and OnEnd stops whichever helper is active.
 */
using UnityEngine;

public class HerbivorousWanderBehaviour : Behavior
{
	public HerbivorousWanderBehaviour(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer) : 
		base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		SensesAI = agentAI as ISensesAI;
		Character = agentAI.Character;
		
		if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");
		
		if (SensesAI == null)
			throw new System.ArgumentNullException("'agentAI' is not of type SensesAI");
		
		// Target is one shared wrapper whose vector is overwritten with each chosen fruit's
		// position.
		Target = new Vector3Wrapper(Character.Position);
	}

	public IMovementAI MovementAI { get; protected set; }
	public ISensesAI SensesAI { get; protected set; }
	public ICharacter Character { get; protected set; }
	private float DirectNavigationCurrentTime { get; set; }
	private float WanderCurrentTime { get; set; }
    private IBehavior WanderBehavior { get; set; }
    private Navigator Navigator { get; set; }
    private Vector3Wrapper Target { get; set; }
    private bool wandering = true;

	protected override void OnEnd()
	{
		base.OnEnd();
		if (WanderBehavior != null)
		{
			WanderBehavior.End();
			WanderBehavior = null;
		}
		if (Navigator != null)
		{
			Navigator.IsStopped.Value = true;
			Navigator = null;
		}
	}
	
	protected override BehaviorResult OnUpdate(float dTime)
	{
		MovementAI.MovementType = MovementType.Walking;
		
		// The behavior can be interrupted only while the character stands on a valid position.
		Interruptable = Character.IsPositionValid;
		
		if (wandering) UpdateWander(dTime);
		else UpdateDirectNavigator(dTime);
		
		return BehaviorResult.running;
	}
	
	private void UpdateDirectNavigator(float dTime)
    {
    	DirectNavigationCurrentTime += dTime;
    	if (DirectNavigationCurrentTime > Character.CharacterModel.HerbivorousFoodDirectionTime)
    	{
    		wandering = true;
    		DirectNavigationCurrentTime = 0f;
			if (Navigator != null) Navigator.IsStopped.Value = true;
    		Navigator = null;
    	}
    	else
    	{
    		if (Navigator == null)
			{
				IFruit fruit = SelectFruitToFollow ();
				if (fruit == null)
				{
					// Setting the timer to the limit ends the food phase on the next update with
					// positive dTime, so wandering resumes one update later. A false navigator
					// result below does the same.
					DirectNavigationCurrentTime = Character.CharacterModel.HerbivorousFoodDirectionTime;
					return;
				}

				// The fruit's position is copied once, so a fruit that moves afterwards isn't
				// followed.
				Target.Vector3 = fruit.Rigidbody.position;
				Navigator = new Navigator (AgentAI, Target);
			}
    		
    		if (!Navigator.Update(dTime, 0.5f))
			{
				DirectNavigationCurrentTime = Character.CharacterModel.HerbivorousFoodDirectionTime;
				return;
			}
    	}
    }
	
    private void UpdateWander(float dTime)
    {
    	WanderCurrentTime += dTime;
    	if (WanderCurrentTime > Character.CharacterModel.HerbivorousWanderTime)
    	{
    		wandering = false;
    		WanderCurrentTime = 0f;
    		if (WanderBehavior != null) WanderBehavior.End();
			WanderBehavior = null;
    	}
    	else
    	{
    		if (WanderBehavior == null)
			{
				WanderBehavior = new WanderBehavior(AgentAI, true, true);
			}
			WanderBehavior.Update(dTime);
    	}
    }
    
    private IFruit SelectFruitToFollow()
    {
    	CollectibleType[] foodTypes = Character.CharacterModel.FoodTypes;
		IFruitsManager fruitsManager = GameRoot.Instance.ObjectsManager.FruitsManager;
		return fruitsManager.GetRandomFruitOfType(foodTypes);
    }
}
