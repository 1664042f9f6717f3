/*
 * In Start, scales the linked target's max health by the entry for the current difficulty level,
 * clamping to the last entry and doing nothing for an empty array. The result is truncated to an
 * integer, so 10 at ratio 0.25 becomes 2.
 */
using UnityEngine;
using System;

public class ModifySimpleAttackTargetHealthForDifficultyComponent : MonoBehaviour
{
    #region HelpingClasses

    [Serializable]
    public class DifficultyLevelData
    {
        public float healthRatio;        
    }

    #endregion

    #region Public fields

    public SimpleAttackTargetComponent simpleAttackTarget;
    public DifficultyLevelData[] difficultyLevelDataPerLevel;

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        if (this.simpleAttackTarget == null)
        {
            // Checked before the difficulty lookup.
            throw new NullReferenceException("simpleAttackTarget");
        }

        int difficultLevel = GameRoot.Instance.DifficultyLevelManager.DifficultyLevel;
        int levelDataIndex = Mathf.Min(this.difficultyLevelDataPerLevel.Length - 1, difficultLevel);
        if (levelDataIndex >= 0)
        {
            DifficultyLevelData data = this.difficultyLevelDataPerLevel[levelDataIndex];
            this.simpleAttackTarget.SetMaxHealth((int)(this.simpleAttackTarget.MaxHealth.Value * data.healthRatio), true);
        }
    }

    #endregion
}
