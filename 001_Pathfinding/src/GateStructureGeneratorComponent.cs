/*
 * Opens and closes a gate structure when named condition messages arrive, and keeps the movement
 * grid's walkability in step with it. Start checks the references, registers both clips and the
 * message listener, then forces the initial state. It does this by sampling the end of the open or
 * close clip without playing it. OpenGate and CloseGate play their clip, flip IsGateOpen, update
 * the cells and play an optional sound. The walkable cells come from the structure's walkable
 * mask, which is computed once and cached, and each change ends with one area update on the grid.
 */
using System;

using UnityEngine;

public class GateStructureGeneratorComponent : StructureGeneratorComponent 
{
	public Animation targetAnimation;
	
	public AnimationClip openGateAnimClip;
	public AnimationClip closeGateAnimClip;

	public SoundInfoData openingSound;
	public SoundInfoData closingSound;
	
	public string openNamedCondition = string.Empty;
	public string closeNamedCondition = string.Empty;
	
	public bool isInitialyOpen = true;
	
	public AnimationState OpenGateAnim { get; set; }
	public AnimationState CloseGateAnim { get; set; }
	
	private Cell[] WalkableCells { get; set; }
	
	private bool IsGateOpen { get; set; }

	// =================
	// MonoBehaviour
	// =================
	
	private void Awake()
	{
		// Awake marks the gate open, and the real initial state is set later in Start by
		// ForceGateState.
		IsGateOpen = true;
	}
	
	private void Start()
	{
		if (targetAnimation == null)
		{
			throw new System.NullReferenceException("targetAnimation");
		}
		
		if (openGateAnimClip == null)
		{
			throw new System.NullReferenceException("openGateAnimClip");
		}
		if (closeGateAnimClip == null)
		{
			throw new System.NullReferenceException("closeGateAnimClip");
		}
		
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(targetAnimation, openGateAnimClip);
		AnimationUtils.AddAnimationClipWhenDifferentOrMissing(targetAnimation, closeGateAnimClip);
		
		OpenGateAnim = targetAnimation[openGateAnimClip.name];
		CloseGateAnim = targetAnimation[closeGateAnimClip.name];

		// The listener is paired with its removal in OnDestroy, so the destroyed component stops
		// receiving messages.
		Messenger.AddListener<NamedConditionMessage>(MessangerMessage.NamedConditionCompleted, Messenger_NamedConditionCompleted);
		
		ForceGateState(isInitialyOpen);
	}
	
	private void OnDestroy()
	{
		Messenger.RemoveListener<NamedConditionMessage>(MessangerMessage.NamedConditionCompleted, Messenger_NamedConditionCompleted);
	}
	
	private void Messenger_NamedConditionCompleted(NamedConditionMessage message)
	{
		// The two checks are independent: if one message matches both names, the gate opens and
		// then closes.
		if (message.Name == openNamedCondition)
		{
			OpenGate();
		}
		if (message.Name == closeNamedCondition)
		{
			CloseGate();
		}
	}
	
	// ================================
	// Functions
	// ================================
	
	private void ForceGateState(bool state)
	{
		// Sampling the chosen clip at normalized time 1 poses the gate at that clip's end. Both
		// states are then disabled, so the pose stays without either clip running.
		targetAnimation.Stop();
		
		if (state)
		{
			OpenGateAnim.enabled = true;
			OpenGateAnim.weight = 1f;
			OpenGateAnim.normalizedTime = 1f;
			
			IsGateOpen = true;
		}
		else
		{
			CloseGateAnim.enabled = true;
			CloseGateAnim.weight = 1f;
			CloseGateAnim.normalizedTime = 1f;

			IsGateOpen = false;
		}
		
		targetAnimation.Sample();
		
		OpenGateAnim.enabled = false;
		CloseGateAnim.enabled = false;
		
		SetWalkableCells(state);
	}
	
	private void OpenGate()
	{
		// ckeck if the gate can be open
		if (IsGateOpen)
		{
			return;
		}
		
		// Play Open animation
		targetAnimation.Play(OpenGateAnim.name);
		
		IsGateOpen = true;
		SetWalkableCells(true);
		
		// Play gate opening sound
		if (openingSound != null && openingSound.soundName != SoundName._none)
		{
			SoundInfo openGateSound = new SoundInfo(openingSound, true);
			openGateSound.Position = new Vector3Transform(this.Structure.Transform);
			
			GameRoot.Instance.SoundManager.PlaySound(openGateSound);
		}
	}
	
	private void CloseGate()
	{
		// check if the gate can be closed
		if (!IsGateOpen)
		{
			return;
		}

		// Play close animation
		targetAnimation.Play(CloseGateAnim.name);
		
		IsGateOpen = false;
		SetWalkableCells(false);
		
		// Play gate closing sound
		if (closingSound != null && closingSound.soundName != SoundName._none)
		{
			SoundInfo closeGateSound = new SoundInfo(closingSound, true);
			closeGateSound.Position = new Vector3Transform(this.Structure.Transform);
			
			GameRoot.Instance.SoundManager.PlaySound(closeGateSound);
		}
	}
	
	private bool IsGateReadyToChangeState()
	{
		return !CloseGateAnim.enabled & !OpenGateAnim.enabled;
	}
	
	private void SetWalkableCells(bool walkable)
	{
		if (WalkableCells == null)
		{
			// The cells are computed on first use from the structure's mask and cell, keeping only
			// cells in the Valid state.
			WalkableCells = Structure.WalkableMask.ToRealCellArray(Structure.Cell, CellState.Valid);
		}
		
		MovementGrid movementGrid = GameRoot.Instance.MovementGrid;
		foreach (Cell cell in WalkableCells)
		{
			movementGrid.SetWalkability(cell, walkable, false, false);
		}

		// The areas are recomputed once, after all the cells are set, instead of once for each
		// cell.
		movementGrid.UpdateAreas();
	}
}
