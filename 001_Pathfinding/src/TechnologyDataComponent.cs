/*
 * In Awake, registers this object's technology data under its name. When setUpgradeTime is set, it
 * also copies `data.values[1]` into that upgrade's progress time.
 */
using UnityEngine;

public class TechnologyDataComponent : MonoBehaviour {

    public TechnologyName technologyName;
    public bool setUpgradeTime;
    public TechnologyData data;

    private void Awake() {
        GameRoot.Instance.TechnologyDataManager.AddTechnologyData(technologyName, data);

        if(setUpgradeTime) {
            UpgradeTimeBasedProgressState state = GameRoot.Instance.UpgradesManager.GetUpgrade(technologyName);
            state.Time = data.values[1];
        }
    }
}
