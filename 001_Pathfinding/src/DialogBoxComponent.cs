/*
 * Runs a yes/no dialog. Awake validates the references, records the text's starting character
 * size, and registers one button model per button under a configured name; each model is tied to a
 * private action through a SimpleActionButtonControlComponent added to the button's object. Show
 * activates the dialog, sets the text and can rescale it, shows only the requested buttons, and
 * subscribes a handler that cancels the input manager's cancel action while the dialog is open.
 * Either button closes the dialog, clearing the text and that subscription, and then raises
 * YesClicked or NoClicked.
 */
using System;
using UnityEngine;

public class DialogBoxComponent : MonoBehaviour
{
    #region Private
    TextMeshSize TextMeshSize
    {
        get;
        set;
    }

    float BaseCharacterSize
    {
        get;
        set;
    }
    #endregion

    #region Public attributes
    public TextMesh         textMesh;
    /// <summary>
    /// Target text width; Show multiplies the character size by scaleToWidth divided by the
    /// measured width.
    /// </summary>
    public float            scaleToWidth = 5;
    /// <summary>
    /// Public delegate fields rather than events, so any caller can also replace or invoke them.
    /// </summary>
    public EventHandler     YesClicked;
    public EventHandler     NoClicked;
    /// <summary>
    /// scaleTextUp lets short text grow to the target width and scaleTextDown lets long text shrink
    /// to it; with both off, the size is left unchanged.
    /// </summary>
    public bool             scaleTextUp;
    public bool             scaleTextDown;
    #endregion

    #region Exposed parameters
    /// <summary>
    /// Keys under which the button models are registered in the GUI models manager; each key is
    /// also given to the matching added button component.
    /// </summary>
    public string noButtonModelToRegisterName = "DialogBoxNoButtonGUIModel";
    public string yesButtonModelToRegisterName = "DialogBoxYesButtonGUIModel";
    public ControlComponent noButton;
    public ControlComponent yesButton;
    #endregion

    #region Methods of Unity
    void Awake()
    {
        #region Handle set up exceptions!
        if (textMesh == null)
        {
            throw new NullReferenceException("textMesh");
        }
        if (noButton == null)
        {
            throw new NullReferenceException("noButton");
        }
        if (yesButton == null)
        {
            throw new NullReferenceException("yesButton");
        }
        if (string.IsNullOrEmpty(noButtonModelToRegisterName))
        {
            throw new GameException("noButtonModelToRegisterName must not be empty");
        }
        if (string.IsNullOrEmpty(yesButtonModelToRegisterName))
        {
            throw new GameException("yesButtonModelToRegisterName must not be empty");
        }

        if (noButton == null)
        {
            throw new NullReferenceException("noButton");
        }
        if (yesButton == null)
        {
            throw new NullReferenceException("yesButton");
        }
        #endregion

        TextMeshSize = new TextMeshSize(textMesh);
        // The base size is kept so every Show starts scaling from it rather than from the result
        // of the previous call.
        BaseCharacterSize = textMesh.characterSize;

        // Registration of no button.
        GUIModel noButtonModel = new SimpleActionButtonGUIModel(NoAction);
        GameRoot.Instance.GUIModelsManager.RegisterModel(noButtonModelToRegisterName, noButtonModel);
        SimpleActionButtonControlComponent noButtonComponent = noButton.gameObject.AddComponent<SimpleActionButtonControlComponent>();
        noButtonComponent.registeredGUIModelName = noButtonModelToRegisterName;
        
        // Registration of yes button.
        GUIModel yesButtonModel = new SimpleActionButtonGUIModel(YesAction);
        GameRoot.Instance.GUIModelsManager.RegisterModel(yesButtonModelToRegisterName, yesButtonModel);
        SimpleActionButtonControlComponent yesButtonComponent = yesButton.gameObject.AddComponent<SimpleActionButtonControlComponent>();
        yesButtonComponent.registeredGUIModelName = yesButtonModelToRegisterName;
    }
    #endregion

    #region Public methods
    public void Show(string text, DialogBoxButtons buttons)
    {
        // Cancel click to back button
        GameRoot.Instance.InputManager.PerformingCancelAction -= this.PerformingCancelAction;
        // Removing the handler before adding it keeps a single subscription, however many times
        // Show runs without Close.
        GameRoot.Instance.InputManager.PerformingCancelAction += this.PerformingCancelAction;

        gameObject.SetActive(true);
        if (scaleTextUp || scaleTextDown)
        {
            // Firstly we have to possibly decrease/increase size so when text was given it is not very small.
            textMesh.characterSize = BaseCharacterSize;
        }
        textMesh.text = text;
        if (scaleTextUp || scaleTextDown)
        {
            // Secondly change size with respect to what width should have.
            float textWidth = TextMeshSize.Width;
            // A zero width, for example from empty text, skips scaling and avoids a division by
            // zero.
            if (textWidth != 0)
            {
                // Example: scaleToWidth 5 and a width of 10 give 0.5, kept only when scaleTextDown
                // is set; a width of 2 gives 2.5, kept only when scaleTextUp is set; otherwise the
                // scale becomes 1.
                float scale = scaleToWidth / textWidth;
                if (!scaleTextUp && scale > 1)
                {
                    scale = 1;
                }
                if (!scaleTextDown && scale < 1)
                {
                    scale = 1;
                }
                textMesh.characterSize *= scale;
            }
        }
        // DialogBoxButtons is used as bit flags, so each button is shown only when its bit is set;
        // No and Yes combined show both.
        noButton.Visible = (buttons & DialogBoxButtons.No) != 0;
        yesButton.Visible = (buttons & DialogBoxButtons.Yes) != 0;
    }

    void PerformingCancelAction(object sender, System.ComponentModel.CancelEventArgs args)
    {
        // Marks the cancel action as cancelled while the dialog is showing.
        args.Cancel = true;
    }
    #endregion

    #region Private methods
    void Close()
    {
        // Stop the cancel click back button from being performed
        GameRoot.Instance.InputManager.PerformingCancelAction -= this.PerformingCancelAction;

        textMesh.text = string.Empty;
        gameObject.SetActive(false);
    }
    #endregion

    #region Action methods
    void NoAction()
    {
        // Closing first lets a handler call Show again without the new text being cleared.
        Close();

        if (NoClicked != null)
        {
            NoClicked(this, EventArgs.Empty);
        }
    }

    void YesAction()
    {
        Close();

        if (YesClicked != null)
        {
            YesClicked(this, EventArgs.Empty);
        }
    }
    #endregion

}
