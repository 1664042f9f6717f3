/*
 * At Start, sets the listed objects to setActiveOnCondition when the configured language culture
 * name equals the given one (en-US by default), and to the opposite otherwise.
 */
using UnityEngine;


public class SetActivationByLanguageCultureNameComponent : MonoBehaviour
{
    public GameObjectsActivation gameObjectsToSet;
    public string languageCultureName = "en-US";
    public bool setActiveOnCondition = true;
    
    void Start()
    {
        if(GameConfig.ConfigData.LanguageCultureName == languageCultureName)
        {
            gameObjectsToSet.SetActive(setActiveOnCondition);
        }
        else
        {
            gameObjectsToSet.SetActive(!setActiveOnCondition);
        }
    }
}
