/*
 * In Awake, registers a display name for a technology. A non-empty translationKey replaces the
 * inspector text with the text manager's lookup; otherwise the inspector `translation` is used as
 * is.
 */
using UnityEngine;

public class TechnologyNameTranslatorComponent : MonoBehaviour {

    public TechnologyName technology;
    public string translation;
    public string translationKey;

    private void Awake() {

        if(!string.IsNullOrEmpty(translationKey)) {
            translation = GameRoot.Instance.TextManager.GetText(translationKey);
        }

        TechnologyNameTranslator technologyNameTranslator = GameRoot.Instance.TechnologyNameTranslator;
        technologyNameTranslator.Add(technology, translation);
    }
}
