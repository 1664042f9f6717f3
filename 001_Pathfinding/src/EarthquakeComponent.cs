/*
 * Shakes the main camera with Perlin noise for duration seconds, fading it in over the first
 * second and out over dimnishingTime, and then destroys itself. An optional looping sound follows
 * the same ShiftRatio as its volume. Within the normalized window between startDestroyingTimePos
 * and endDestroyingTimePos, it demolishes random non-excluded player structures one at a time at
 * evenly spaced moments. With destroyAllStructures it also demolishes every remaining structure
 * once duration has passed. Every fearRefreshInterval it gives matching, non-fearless characters a
 * short-lived threat memory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para>Component crething an earthquake</para>
/// </summary>
public class EarthquakeComponent : MonoBehaviour
{
    #region Public fields

    public CharacterPredicatesCollection fearTarget;
    public SoundInfoData effectSound;
    public float duration = 4.0f;
    public float timeMultiplierX = 1.0f;
    public float maxXShift = 1.0f;
    public float timeMultiplierY = 1.0f;
    public float maxYShift = 5.0f;
    /// <summary>
    /// Seconds after duration over which the shake and volume fall from full to zero.
    /// </summary>
    public float dimnishingTime = 2.0f;
    public bool spawnFear = true;
    /// <summary>
    /// Used both as the refresh period and as the base lifetime of each fear memory, so memories
    /// roughly last until the next refresh.
    /// </summary>
    public float fearRefreshInterval = 2.0f;
    public float fearTimeDeviation = 0.1f;
    public GameObject[] excludedStructures;
    public int minStructuresCount = 1;
    public int maxStructuresCount = 1;
    /// <summary>
    /// Fractions of duration (0..1), not seconds.
    /// </summary>
    public float startDestroyingTimePos = 0.5f;
    public float endDestroyingTimePos = 1.0f;
    public bool destroyAllStructures = false;

    #endregion

    #region Private properties

    private float TimePassed { get; set; }
    private Camera CurrentCamera { get; set; }
    /// <summary>
    /// Scales both the camera offset and the sound volume; it starts at 0 and stays within 0..1.
    /// </summary>
    private float ShiftRatio { get; set; }
    private ISoundData EarthquakeSoundData { get; set; }
    private bool StructuresDestroyed { get; set; }
    private Interval FearInterval { get; set; }
    /// <summary>
    /// Counts the demolitions still pending; Update also derives the next DestroyingPositions index
    /// from it.
    /// </summary>
    private int CurrentToDemolishCount { get; set; }
    private float[] DestroyingPositions { get; set; }

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        this.CurrentCamera = GameRoot.Instance.CameraManager.MainCamera.Value;
        this.FearInterval = new Interval(this.fearRefreshInterval);
        
        if (this.effectSound.soundName != SoundName._none)
        {
            SoundInfo soundInfo = new SoundInfo(this.effectSound);
            soundInfo.Loop = true;
            this.EarthquakeSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
        }

        this.SpawnFearIntoCreatures();

        // With the integer overload the maximum is excluded unless it equals the minimum: min 1
        // and max 3 give 1 or 2, min 1 and max 1 give 1.
        this.CurrentToDemolishCount = UnityEngine.Random.Range(this.minStructuresCount, this.maxStructuresCount);
        if (this.destroyAllStructures)
        {
            this.CurrentToDemolishCount = GameRoot.Instance.StructuresCollection.GetAllPlayerStructures().Length;
        }

        this.DestroyingPositions = new float[this.CurrentToDemolishCount];
        if (this.CurrentToDemolishCount > 0)
        {
            // Places each demolition at the middle of an equal slice. Example: start 0.5, end 1.0
            // and 2 demolitions give step 0.25 and times 0.625 and 0.875.
            float step = (this.endDestroyingTimePos - this.startDestroyingTimePos) / this.CurrentToDemolishCount;
            float currentTime = this.startDestroyingTimePos + step * 0.5f;
            for (int i = 0; i < this.CurrentToDemolishCount; i++)
            {
                this.DestroyingPositions[i] = currentTime;
                currentTime += step;
            }
        }
    }

    private void Update()
    {
        // While paused, no time passes, no structures fall and the camera offset is left
        // unchanged.
        if(Time.deltaTime == 0.0f)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        this.TimePassed += deltaTime;
        
        bool destroyBehaviour = false;
        // Clamped so progress stays at 1 after duration, which still reaches every position up to
        // 1.
        float gameTimeDuration = Mathf.Clamp01(this.TimePassed / this.duration);
        if (this.CurrentToDemolishCount > 0 && gameTimeDuration >= this.startDestroyingTimePos)
        {
            // Length minus the remaining count gives the first unprocessed time. A long frame can
            // pass several times and demolish several structures; the break stops the index from
            // running past the array.
            int index = this.DestroyingPositions.Length - this.CurrentToDemolishCount;
            while (this.DestroyingPositions[index] <= gameTimeDuration)
            {
                --this.CurrentToDemolishCount;
                ++index;
                // Each call queries the structures again, so structures demolished earlier are
                // handled by that query.
                this.DemolishRandomStructures(1);
                if (this.CurrentToDemolishCount <= 0)
                {
                    break;
                }
            }
        }

        if (this.TimePassed > this.duration)
        {
            if (this.StructuresDestroyed == false)
            {
                this.StructuresDestroyed = true;
                if(this.destroyAllStructures)
                {
                    this.DestroyAllStructures();
                }
            }

            // Example: duration 4, dimnishingTime 2 and TimePassed 5 give 0.5, so ShiftRatio is
            // 0.5. Past 6 the value clamps to 1, ShiftRatio reaches 0 and the component destroys
            // itself.
            float timeToReachMinValue = (this.TimePassed - this.duration) / this.dimnishingTime;
            if (timeToReachMinValue > 1.0f)
            {
                timeToReachMinValue = 1.0f;
                destroyBehaviour = true;
            }
            this.ShiftRatio = 1.0f - timeToReachMinValue;
        }
        else if (this.ShiftRatio < 1.0f)
        {
            // Fade-in at one unit per second from the initial 0, so the shake reaches full
            // strength after about one second.
            this.ShiftRatio += deltaTime * 1.0f;
            if (this.ShiftRatio > 1.0f)
            {
                this.ShiftRatio = 1.0f;
            }
        }
        if (this.EarthquakeSoundData != null)
        {
            this.EarthquakeSoundData.Volume = this.ShiftRatio;
        }
        
        // The noise is sampled along separate axes so x and y move independently; at ShiftRatio 0
        // the camera sits at its local origin.
        float xShift = Mathf.PerlinNoise(this.TimePassed * this.timeMultiplierX, 0.0f);
        float yShift = Mathf.PerlinNoise(0.0f, this.TimePassed * this.timeMultiplierY);
        this.CurrentCamera.transform.localPosition = new Vector3(xShift * this.maxXShift, yShift * this.maxYShift, 0.0f) * this.ShiftRatio;

        if (destroyBehaviour)
        {
            ObjectUtils.Destroy(this.gameObject);
        }

        // Refreshes fear whenever the Interval reports a positive value for this frame.
        if (this.FearInterval.Update(deltaTime) > 0)
        {
            this.SpawnFearIntoCreatures();
        }
    }

    /// <summary>
    /// For each matching enabled, non-fearless character, adds a threat memory at a point offset
    /// from it by a random unit direction. The memory lifetime is fearRefreshInterval with
    /// fearTimeDeviation applied, and the lifetime is reset on each refresh.
    /// </summary>
    private void SpawnFearIntoCreatures()
    {
        if (this.spawnFear == false)
        {
            return;
        }

        List<ICharacter> creatures = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.Enabled && !x.CharacterModel.Fearless && this.fearTarget.Result(x));
        foreach (ICharacter c in creatures)
        {
            ISensesAI creatureAI = c.AgentAI as ISensesAI;
            IVector3 creaturePosition = new Vector3Character(c);
            Vector3 rndDirection = UnityEngine.Random.onUnitSphere;
            IVector3 posToRunFrom = new Vector3Shift(creaturePosition, rndDirection);
            MemoryUnitAboutPosition posFearMemory = creatureAI.ThreatsMemory.AddPosition(posToRunFrom);
            posFearMemory.BaseLifetime = MathUtils.RandomDeviation(this.fearRefreshInterval, this.fearTimeDeviation);
            posFearMemory.ResetLiftime();
        }
    }

    /// <summary>
    /// Drops structures built from excluded prefabs and marks the first count flags. It shuffles
    /// the flags by swapping each one with a random slot, then demolishes the flagged structures.
    /// Example: count 1 demolishes one random structure; a count above the number of structures
    /// demolishes them all.
    /// </summary>
    private void DemolishRandomStructures(int count)
    {
        IStructure[] structures = GameRoot.Instance.StructuresCollection.GetAllPlayerStructures();
        for (int i = 0; i < structures.Length; i++)
        {
            if(this.excludedStructures.Contains(structures[i].PrebuildData.Prefab))
            {
                structures[i] = null;
            }
        }
        // Replaces the array with only the non-excluded structures.
        structures = structures.RemoveAll(x => x == null);
        if (structures.Length == 0)
        {
            return;
        }

        bool[] structuresToDemolish = new bool[structures.Length];
        for (int i = 0; i < count; i++)
        {
            if(structuresToDemolish.Length <= i)
            {
                break;
            }
            structuresToDemolish[i] = true;
        }

        for (int i = 0; i < structuresToDemolish.Length; i++)
        {
            int swapIndex = UnityEngine.Random.Range(0, structuresToDemolish.Length);
            bool temp = structuresToDemolish[swapIndex];
            structuresToDemolish[swapIndex] = structuresToDemolish[i];
            structuresToDemolish[i] = temp;
        }

        for (int i = 0; i < structuresToDemolish.Length; i++)
        {
            if (structuresToDemolish[i])
            {
                structures[i].Demolish();
            }
        }
    }

    /// <summary>
    /// Demolishes every non-excluded player structure, walking the array from the end.
    /// </summary>
    private void DestroyAllStructures()
    {
        IStructure[] structures = GameRoot.Instance.StructuresCollection.GetAllPlayerStructures();
        for (int i = 0; i < structures.Length; i++)
        {
            if (this.excludedStructures.Contains(structures[i].PrebuildData.Prefab))
            {
                structures[i] = null;
            }
        }
        structures = structures.RemoveAll(x => x == null);
        if (structures.Length == 0)
        {
            return;
        }

        for (int i = structures.Length - 1; i >= 0; i--)
        {
            structures[i].Demolish();
        }
    }

    /// <summary>
    /// Stops the looping sound and drops the reference so it is destroyed only once.
    /// </summary>
    private void OnDestroy()
    {
        if (this.EarthquakeSoundData != null)
        {
            this.EarthquakeSoundData.Destroy();
            this.EarthquakeSoundData = null;
        }
    }

    #endregion
}
