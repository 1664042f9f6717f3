/*
 * Spawns waves of characters over time once StartWaves is called. After a warm-up interval, a new
 * wave starts every rest-plus-duration interval until WavesData.Count waves have started. Each
 * wave's difficulty blends the easy and hard bases by the settings' difficulty and is multiplied
 * by a curve over the wave index. A CharactersWave draws random allowed characters until their
 * difficulties reach that total, then releases them evenly over the wave duration. Each released
 * character becomes a drop game event at a random cell, and WavesDropped counts finished waves
 * once their last watched drop event, if any, is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Used to create character waves. Waves difficulty is translated in CharacterInWaveData used to spawn characters.
/// </summary>
public class WavesOfCharactersControllerComponent : MonoBehaviour
{
    #region Admin
    [Serializable]
    public class CharacterInWaveData
    {
        public CharacterType  characterType;
        /// <summary>
        /// Amount added to a wave's difficulty total each time this character is drawn.
        /// </summary>
        public float          difficulty;
        /// <summary>
        /// Event type given to the drop event created for this character.
        /// </summary>
        public GameEventType  eventType;
    }

    public class CharactersWave
    {
        #region Constructor
        /// <summary>
        /// Builds the whole spawn list up front: random draws, repeats allowed, are added until
        /// their summed difficulty reaches waveDifficulty, so the total can overshoot by up to one
        /// character. Example: a difficulty of 3 with draws of 1, 1.5 and 1 stops after the third,
        /// at 3.5.
        /// </summary>
        public CharactersWave(CharacterInWaveData[] charactersInWave, float waveDuration, float waveDifficulty)
        {
            #region Handle argument exceptions
            if (charactersInWave == null)
            {
                throw new ArgumentNullException("charactersInWave");
            }
            #endregion

            // An empty pool ends the wave at once; CharactersToSpawn and the interval stay unset,
            // and UpdateWave never reads them because it returns on WaveEnded first.
            if (charactersInWave.Length == 0)
            {
                WaveEnded = true;

                return;
            }

            #region Generate characters for this wave
            var generatedCharactersForThisWave = new List<CharacterInWaveData>();
            float difficultyCounter = 0.0f;
            while (difficultyCounter < waveDifficulty)
            {
                CharacterInWaveData foundCharacter = charactersInWave.GetRandomItem();
                difficultyCounter += foundCharacter.difficulty;
                generatedCharactersForThisWave.Add(foundCharacter);
            }

            this.CharactersToSpawn = generatedCharactersForThisWave.ToArray();

            // Reached when waveDifficulty is zero or negative, because the loop above then never
            // runs.
            if (this.CharactersToSpawn.Length == 0)
            {
                WaveEnded = true;

                return;
            }

            #endregion

            
            // Example: a 30 second duration for 6 characters releases one character every 5
            // seconds.
            float nextCharacterInterval = waveDuration / this.CharactersToSpawn.Length;
            NextCharacterInterval = new Interval(nextCharacterInterval);
        }
        #endregion

        #region Protected properties
        public bool WaveEnded
        {
            get;
            protected set;
        }
        #endregion

        #region Properties
        Interval NextCharacterInterval
        {
            get;
            set;
        }

        CharacterInWaveData[] CharactersToSpawn
        {
            get;
            set;
        }

        /// <summary>
        /// Number of characters released so far, which is also the index of the next one in
        /// CharactersToSpawn.
        /// </summary>
        int SpawnedCharactersCount
        {
            get;
            set;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns the characters due this frame, or null when none are due or the wave has ended.
        /// </summary>
        public CharacterInWaveData[] UpdateWave(float dTime)
        {
            if (WaveEnded)
            {
                return null;
            }

            // Find out what characters should be spawned
            List<CharacterInWaveData> charactersToSpawn = null;

            // A zero interval, from a zero duration, releases the whole list at once; otherwise
            // the count returned by the interval update decides how many are due this frame.
            int charactersToSpawnCount = NextCharacterInterval.IntervalValue == 0 ? this.CharactersToSpawn.Length : NextCharacterInterval.Update(dTime);
            // Clamped to the characters that remain, so a large count after a long frame cannot
            // read past the list.
            charactersToSpawnCount = Math.Min(charactersToSpawnCount, this.CharactersToSpawn.Length - SpawnedCharactersCount);

            if (charactersToSpawnCount > 0)
            {
                charactersToSpawn = new List<CharacterInWaveData>();

                for (int i = 0; i < charactersToSpawnCount; i++)
                {
                    // charactersToSpawnCount is clamped above to the characters left in the wave.
                    charactersToSpawn.Add(CharactersToSpawn[SpawnedCharactersCount]);
                    SpawnedCharactersCount++;
                }
            }

            // Check if wave has spawned all characters
            if (SpawnedCharactersCount >= CharactersToSpawn.Length)
            {
                // Set in the same call that releases the last character, so that call still
                // returns those characters.
                WaveEnded = true;
            }


            return charactersToSpawn == null ? null : charactersToSpawn.ToArray();
        }
        #endregion
    }
    #endregion

    #region Properties
    /// <summary>
    /// False until StartWaves, which also creates the objects Update uses; until then Update
    /// returns early.
    /// </summary>
    bool WavesStarted
    {
        get;
        set;
    }

    public int WavesCount
    {
        get
        {
            return WavesData.Count;
        }
    }

    /// <summary>
    /// Finished waves whose drops are complete: incremented when a finished wave raised no event in
    /// its final frame, or when that event is destroyed.
    /// </summary>
    public int WavesDropped
    {
        get;
        protected set;
    }

    /// <summary>
    /// Number of waves started so far, also used as the x value on the difficulty curve.
    /// </summary>
    int WavesSpawned
    {
        get;
        set;
    }

    FreeGameModeData.WavesSettingsData WavesData
    {
        get;
        set;
    }
    
    Interval WavesInterval
    {
        get;
        set;
    }

    /// <summary>
    /// True while WavesInterval still holds the warm-up time before the first wave.
    /// </summary>
    bool IsIntervalWarmupTime
    {
        get;
        set;
    }

    List<CharactersWave> CurrentCharactersWaves
    {
        get;
        set;
    }
    #endregion

    #region Public attributes
    /// <summary>
    /// Specify all characters that can be used in a character wave
    /// </summary>
    public CharacterInWaveData[] charactersInWaveData;

    /// <summary>
    /// Cells where characters can be dropped.
    /// </summary>
    [HideInInspector]
    public Pathfinding.TagMask dropCellsMask;

    /// <summary>
    /// Difficulty multiplier by wave index; the default line runs from 1 at wave 0 to 50 at wave
    /// 100, so wave 1 gets 1.49.
    /// </summary>
    public AnimationCurve  wavesDifficultyMultiplierCurve = AnimationCurve.Linear(0.0f, 1.00f, 100.0f, 50.00f);
    public float           baseEasyDifficulty = 1.0f;
    public float           baseHardDifficulty = 3.0f;
    public float           timeToAnimalDrop = 120;
    /// <summary>
    /// Applied to each drop event as the offset Vector3.up times this value.
    /// </summary>
    public float           spawnHeight = 100.00f;
    #endregion
    
    #region Public methods
    /// <summary>
    /// Starts the waves.
    /// </summary>
    /// <param name="wavesData">Waves data.</param>
    public void StartWaves(FreeGameModeData.WavesSettingsData wavesData)
    {
        #region Handle argument exceptions
        if (wavesData == null)
        {
            throw new ArgumentNullException("wavesData");
        }
        #endregion

        this.WavesData = wavesData;

        WavesStarted = true;
        // The first interval is the warm-up; Update replaces it with rest plus duration once it
        // has elapsed.
        WavesInterval = new Interval(WavesData.WarmupTime);
        IsIntervalWarmupTime = true;
        CurrentCharactersWaves = new List<CharactersWave>();
    }
    #endregion

    #region Private methods
    void Update()
    {
        // Pause
        if (Time.deltaTime == 0)
        {
            // A zero frame time, as when paused, advances neither the wave interval nor the
            // running waves.
            return;
        }

        // Just in case (if used in scene editor)
        if (!WavesStarted)
        {
            return;
        }
        
        float dTime = Time.deltaTime;
            
        // There are still waves to generate and it is time to start a new wave.
        if ((WavesData.Count > WavesSpawned) && WavesInterval.Update(dTime) > 0)
        {
            // If this is the first wave and WarmupTime has just ended
            if (IsIntervalWarmupTime)
            {
                IsIntervalWarmupTime = false;

                // Later waves start every RestTime + WaveDuration seconds; for example, a rest of
                // 10 and a duration of 30 start a wave every 40 seconds.
                WavesInterval.IntervalValue = WavesData.RestTime + WavesData.WaveDuration;
                WavesInterval.Reset();

            }

            #region Find only those characters that draw from those selected in waves data
            // Only characters whose type is listed in the settings can be drawn; if none match,
            // the wave is created empty and ends at once.
            CharacterInWaveData[] charactersInWaveWithExcludedCharacters = charactersInWaveData.Where(x => WavesData.CharacterTypes.Contains(x.characterType)).ToArray();
            #endregion

            #region Calculate waveDifficulty
            // Linear blend: a Difficulty of 0 gives baseEasyDifficulty and 1 gives
            // baseHardDifficulty. With the defaults 1 and 3, a Difficulty of 0.5 gives 2, and at
            // wave 1 the default curve raises it to 2 × 1.49 = 2.98.
            float waveDifficulty = (1 - WavesData.Difficulty) * baseEasyDifficulty + WavesData.Difficulty * baseHardDifficulty;
            // Evaluated before WavesSpawned is incremented, so the first wave uses index 0 and
            // multiplier 1 by default.
            waveDifficulty *= wavesDifficultyMultiplierCurve.Evaluate(WavesSpawned);
            #endregion

            #region Makes new wave and add it to the list of current waves
            CharactersWave newCharactersWave = new CharactersWave(charactersInWaveWithExcludedCharacters, WavesData.WaveDuration, waveDifficulty);
            CurrentCharactersWaves.Add(newCharactersWave);
            #endregion

            WavesSpawned++;
        }

        // Update all current waves
        for (int i = CurrentCharactersWaves.Count - 1; i >= 0; i--)
        {
            CharacterInWaveData[] newCharactersInWave = CurrentCharactersWaves[i].UpdateWave(dTime);

            // Reset for each wave, so after the inner loop it holds the event for the last
            // character this wave released in this frame.
            IGameEvent lastGameEvent = null;
            if (newCharactersInWave != null)
            {
                foreach (CharacterInWaveData character in newCharactersInWave)
                {
                    // Get DropObject
                    GameObject dropObject = GameRoot.Instance.CharactersDropObjectManager.GetDropObjectForCharacter(character.characterType);

                    // The drop mask's tagsChange value is passed to the event as a uint.
                    lastGameEvent = new CreateGameObjectAtRandomCellGameEvent(character.eventType, timeToAnimalDrop, dropObject, (uint)dropCellsMask.tagsChange, Vector3.up * spawnHeight);
                    GameRoot.Instance.GameEventsManager.Add(lastGameEvent);
                }
            }
            if (CurrentCharactersWaves[i].WaveEnded)
            {
                // Removing at index i is safe because the loop runs from the end, so no remaining
                // wave is skipped.
                CurrentCharactersWaves.RemoveAt(i);

                // Only the event raised in the wave's final frame is watched. WavesDropped
                // increases once that drop event is destroyed; a wave that raised no event in
                // that frame counts as dropped when it is removed.
                if (lastGameEvent != null)
                {
                    lastGameEvent.Destroyed += LastGameEventInWave_Destroyed;
                }
                else
                {
                    WavesDropped++;
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribes first, so each watched event adds to WavesDropped at most once.
    /// </summary>
    void LastGameEventInWave_Destroyed(object sender, EventArgs e)
    {
       (sender as IDestroyed).Destroyed -= LastGameEventInWave_Destroyed;

       WavesDropped++;
    }
    #endregion
}
