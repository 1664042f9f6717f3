/*
 * When the linked listener reports an action on its collider, pauses the game and shows a dialog
 * that either offers to pay gems and biomass or says resources are short. The affordability check
 * is stored in a field when the dialog opens. The result handler always resumes the game. Only if
 * that stored check passed and Yes was chosen does it subtract both resources and activate the
 * configured objects. Awake subscribes to the listener, and Start swaps in localized texts for any
 * non-empty keys.
 */
using UnityEngine;


public class PayDialogBoxOnPerformActionComponent : MonoBehaviour
{
    public PerformActionOnColliderListenerComponent performActionOnColliderListener;
    public int bioMassToPay;
    public int gemsToPay;
    public GameObjectsActivation activateOnPay;
    public string textFormat = "Pay {0} gems and {1} biomass";
    public string textFormatKey = string.Empty;
    public string notSufficentTextFormat = "Not enought resources. You need {0} gems and {1} bio mass";
    public string notSufficentTextFormatKey = string.Empty;
    
    
    /// <summary>
    /// This is captured when the dialog opens, so a later change in resources does not affect
    /// whether a Yes answer pays.
    /// </summary>
    private bool hasEnoughtResources;
    
    
    void Awake()
    {
        if(performActionOnColliderListener == null)
        {
            throw new System.NullReferenceException("performActionOnColliderListener");
        }
        performActionOnColliderListener.ActionPerformed += PerformActionOnColliderListener_ActionPerformed;
    }
    
	void Start()
    {
        if(!string.IsNullOrEmpty(textFormatKey))
        {
            textFormat = GameRoot.Instance.TextManager.GetText(textFormatKey);
        }
        if(!string.IsNullOrEmpty(notSufficentTextFormatKey))
        {
            notSufficentTextFormat = GameRoot.Instance.TextManager.GetText(notSufficentTextFormatKey);
        }
    }
    
    void PerformActionOnColliderListener_ActionPerformed(object sender, PerformActionOnColliderListenerComponent.PerformActionOnColliderListenerEventArgs args)
    {
        string text = string.Empty;
        DialogBoxButtons buttons = DialogBoxButtons.No;
        hasEnoughtResources = HasEnoughtResources();
        if(hasEnoughtResources)
        {
            // Both formats take gems as {0} and biomass as {1}.
            text = string.Format(textFormat, gemsToPay, bioMassToPay);
            buttons = DialogBoxButtons.Yes | DialogBoxButtons.No;
        }
        else
        {
            text = string.Format(notSufficentTextFormat, gemsToPay, bioMassToPay);
            // When resources are short, the single Yes button only closes the dialog. The result
            // handler ignores it because hasEnoughtResources is false.
            buttons = DialogBoxButtons.Yes;
        }
        GameRoot.Instance.PauseGame();
        GameRoot.Instance.DialogBoxManager.Show(text, buttons, DialogBox_Result);
    }
    
    void DialogBox_Result(DialogBoxButtons result)
    {
        GameRoot.Instance.ResumeGame();
        if(hasEnoughtResources && result == DialogBoxButtons.Yes)
        {
            GameRoot.Instance.ResourcesManager.BioMassStorageManager.GetSubtracted(bioMassToPay);
            GameRoot.Instance.ResourcesManager.GemsStorageManager.Sub(gemsToPay);
            activateOnPay.Activate();
        }
    }
    
    bool HasEnoughtResources()
    {
        if(GameRoot.Instance.ResourcesManager.BioMassStorageManager.CurrentAmmount.Value < bioMassToPay)
        {
            return false;
        }
        
        if(GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.Value < gemsToPay)
        {
            return false;
        }
        
        return true;
    }
}
