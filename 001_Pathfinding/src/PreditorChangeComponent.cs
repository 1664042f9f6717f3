/*
 * Switches a character between an aggressive and a neutral AI on timers, swapping its material
 * with the mode. Awake checks references and loads the timers. Start hooks health changes and
 * applies the current mode. Update counts down the timer for the current mode and, when it runs
 * out, starts a coroutine that flips the mode after changeDelay. Each flip resets both timers and
 * rebuilds the AI, and taking damage restarts the aggressive timer and zeroes the neutral one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class PreditorChangeComponent : MonoBehaviour
{
    public ICharacterComponent characterComponent;
    public Renderer characterRenderer;
    public Material aggressiveMaterial;
    public Material neutralMaterial;
    public GameObject changeEffectPrefab;

    public bool startsAsAgressive;

    public AIType aggressiveAI = AIType.Predator;
    public AIType neutralAI = AIType.Herd;

    public float aggressiveAITime = 5;
    public float neutralAITime = 10;
    public float changeDelay = 0.5f;

    private IValueObject<bool> IsAggresive
    {
        get;
        set;
    }

    private ICharacter Character
    {
        get;
        set;
    }

    private float CurrentAggresiveTime
    {
        get;
        set;
    }

    private float CurrentNeutralTime
    {
        get;
        set;
    }

    private bool IsChanging
    {
        get;
        set;
    }

    /// <summary>
    /// Last health seen, used to tell damage from healing.
    /// </summary>
    private float PreviousHelathValue
    {
        get;
        set;
    }

    void Awake()
    {
        IsAggresive = new ValueObject<bool>(this, false);
        IsAggresive.ValueChanged += IsAggresive_ValueChanged;

        if (characterComponent == null)
        {
            throw new NullReferenceException("characterComponent");
        }

        if (characterRenderer == null)
        {
            throw new NullReferenceException("characterRenderer");
        }

        if (aggressiveMaterial == null)
        {
            throw new NullReferenceException("aggressiveMaterial");
        }

        if (neutralMaterial == null)
        {
            throw new NullReferenceException("neutralMaterial");
        }

        CurrentAggresiveTime = aggressiveAITime;
        CurrentNeutralTime = neutralAITime;
    }

    void Start()
    {
        if (changeEffectPrefab == null)
        {
            throw new NullReferenceException("changeEffectPrefab");
        }

        Character = characterComponent.Character;
        PreviousHelathValue = Character.CharacterModel.Health;
        Character.CharacterModel.HealthChanged += Character_HealthChanged;

        // Applies the AI and material for the current flag before the starting value is set below.
        UpdateState();

        IsAggresive.Value = startsAsAgressive;
    }

    /// <summary>
    /// Every flip restarts both timers and clears IsChanging so the next countdown can begin.
    /// </summary>
    private void IsAggresive_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        CurrentAggresiveTime = aggressiveAITime;
        CurrentNeutralTime = neutralAITime;
        IsChanging = false;

        UpdateState();
    }

    private void Character_HealthChanged(object sender, ValueChangedEventArgs<float> args)
    {
        // Only a drop counts. A neutral character that is hit has its neutral time zeroed, so the
        // next Update starts the switch to aggressive, and an aggressive one gets its full
        // aggressive time back.
        if (PreviousHelathValue > args.Value)
        {
            CurrentAggresiveTime = aggressiveAITime;
            CurrentNeutralTime = 0.0f;
        }

        PreviousHelathValue = args.Value;
    }

    private void UpdateState()
    {
        // The old AI's behavior is cleared before a new GenericCharacterAgentAI replaces it, and
        // the new one copies the old AI's autonomy flag.
        Character.AgentAI.Behavior = null;
        Character.AgentAI = new GenericCharacterAgentAI(Character, IsAggresive.Value ? aggressiveAI : neutralAI, Character.AgentAI.IsAutonomous.Value);
        characterRenderer.sharedMaterial = IsAggresive.Value ? aggressiveMaterial : neutralMaterial;
    }

    void Update()
    {
        // Skips paused frames so no countdown or switch happens while time is stopped.
        if (Time.deltaTime == 0.0f)
        {
            return;
        }

        float dTime = Time.deltaTime;

        // IsChanging stops a second coroutine from starting while the first is waiting out
        // changeDelay.
        if (!IsChanging && IsAggresive.Value)
        {
            CurrentAggresiveTime -= dTime;
            if (CurrentAggresiveTime <= 0.0f)
            {
                IsChanging = true;
                StartCoroutine(ChangeCoroutine());
            }
        }

        if (!IsChanging && !IsAggresive.Value)
        {
            CurrentNeutralTime -= dTime;
            if (CurrentNeutralTime <= 0.0f)
            {
                IsChanging = true;
                StartCoroutine(ChangeCoroutine());
            }
        }
    }

    private IEnumerator ChangeCoroutine()
    {
        var changeRendererActive = true;

        yield return new WaitForSeconds(changeDelay);

        GameObject changeEffect = Instantiate(changeEffectPrefab, Character.Position, Character.Orientation) as GameObject;

        // XOR with true flips the flag, which runs IsAggresive_ValueChanged.
        IsAggresive.Value ^= changeRendererActive;
    }
}
