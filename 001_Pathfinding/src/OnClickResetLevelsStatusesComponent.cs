/*
 * Shows a yes/no confirmation when the object is clicked, and resets all level statuses through
 * the levels statuses manager only when the returned buttons include Yes.
 */
using UnityEngine;


public class OnClickResetLevelsStatusesComponent : MonoBehaviour
{
    public string resetLevelsStatusesQuestion = "Reset progress ?";
    public string resetLevelsStatusesQuestionKey = string.Empty;

    
    // Use this for initialization
    void Start ()
    {
        // A non-empty key replaces the inspector default with localized text, fetched once at
        // start. An empty key keeps "Reset progress ?".
        if(!string.IsNullOrEmpty(resetLevelsStatusesQuestionKey))
        {
            resetLevelsStatusesQuestion = GameRoot.Instance.TextManager.GetText(resetLevelsStatusesQuestionKey);
            
        }
    }
    
    void OnMouseDown()
    {
        GameRoot.Instance.DialogBoxManager.Show(
            resetLevelsStatusesQuestion,
            DialogBoxButtons.Yes | DialogBoxButtons.No,
            DialogBoxResultAction);
    }
    
    
    private void DialogBoxResultAction(DialogBoxButtons button)
    {
        if( (button & DialogBoxButtons.Yes) == DialogBoxButtons.Yes )
        {
            GameRoot.Instance.LevelsStatusesManager.ResetLevelsStatuses();
        }
    }
}
