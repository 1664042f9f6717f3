/*
 * Shows one page of objectives text, with an optional image, and an ok button. SetData stores the
 * pages and shows the first one, or clears the window when there are none. OkAction raises
 * OkClicked, then closes and clears the window. Awake checks the inspector references, registers
 * the ok button's action model in the global GUI models manager, and ties the button object to it
 * by name. A page with an image shows partial text beside it; a page without one shows full-width
 * text with the renderer disabled.
 */
using System;

using UnityEngine;

public class ObjectivesWindowComponent : MonoBehaviour
{
    public event EventHandler OkClicked;

    public GameObject fullTextGameObject;

    public UITextSimpleValueComponent fullText;

    public GameObject partialTextGameObject;

    public UITextSimpleValueComponent partialText;

    public Renderer imageRenderer;

    public ControlComponent okButton;

    /// <summary>
    /// Key under which the ok button's model is registered. Awake rejects null or empty names.
    /// </summary>
    public string okButtonModelToRegisterName = "ObjectivesWindowOkButtonGUIModel";

    /// <summary>
    /// Null after Clear. ShowPage must only run while it holds at least one page.
    /// </summary>
    private IInfoWindowData CurrentInfoWindowData { get; set; }

    /// <summary>
    /// Zero-based index into Pages, reset to 0 by SetData.
    /// </summary>
    private int currentPageIndex;

    void Awake()
    {
        if (fullTextGameObject == null)
        {
            throw new NullReferenceException("fullTextGameObject");
        }
        if (fullText == null)
        {
            throw new NullReferenceException("fullText");
        }
        if (partialTextGameObject == null)
        {
            throw new NullReferenceException("partialTextGameObject");
        }
        if (partialText == null)
        {
            throw new NullReferenceException("partialText");
        }
        if (imageRenderer == null)
        {
            throw new NullReferenceException("imageRenderer");
        }
        if (String.IsNullOrEmpty(okButtonModelToRegisterName))
        {
            throw new GameException("okButtonModelToRegisterName must not be empty");
        }
        if (okButton == null)
        {
            throw new NullReferenceException("okButton");
        }

        // Both added components receive the registered name, which links the ok button object to
        // the model that calls OkAction.
        GUIModel okButtonModel = new SimpleActionButtonGUIModel(OkAction);
        GameRoot.Instance.GUIModelsManager.RegisterModel(okButtonModelToRegisterName, okButtonModel);
        {
            SimpleGUIModelNameProviderComponent previousButtonGUIModelProvider = okButton.gameObject.AddComponent<SimpleGUIModelNameProviderComponent>();
            previousButtonGUIModelProvider.guiModelName = okButtonModelToRegisterName;

            SimpleActionButtonControlComponent okButtonButton = okButton.gameObject.AddComponent<SimpleActionButtonControlComponent>();
            okButtonButton.registeredGUIModelName = okButtonModelToRegisterName;
        }
    }

    /// <summary>
    /// Page indices are not range-checked here; ShowPage throws for an index outside Pages.
    /// </summary>
    private void PreviousPageAction()
    {
        currentPageIndex--;
        ShowPage(currentPageIndex);
    }

    private void NextPageAction()
    {
        currentPageIndex++;
        ShowPage(currentPageIndex);
    }

    /// <summary>
    /// Handlers run while the window is still active and its data is still set. The window closes
    /// only after every handler has returned.
    /// </summary>
    private void OkAction()
    {
        if (OkClicked != null)
        {
            OkClicked(this, EventArgs.Empty);
        }

        Close();
    }

    /// <summary>
    /// Null data, null Pages or empty Pages clears the window and returns before SetActive(true). A
    /// window that is already visible then stays visible and empty, and a hidden one stays hidden.
    /// </summary>
    public void SetData(IInfoWindowData infoWindowData)
    {
        CurrentInfoWindowData = infoWindowData;
        currentPageIndex = 0;
        if (CurrentInfoWindowData == null || CurrentInfoWindowData.Pages == null || CurrentInfoWindowData.Pages.Length == 0)
        {
            Clear();
            return;
        }
        else
        {
            ShowPage(currentPageIndex);
        }

        gameObject.SetActive(true);
    }

    private void ShowPage(int index)
    {
        IInfoWindowPageData[] infoWindowPagesData = CurrentInfoWindowData.Pages;
        IInfoWindowPageData pageData = infoWindowPagesData[index];

        imageRenderer.sharedMaterial = pageData.Image;
        // hide is true when the page has no image, which selects the full-text layout and disables
        // the renderer. The text that is not in use is set to null.
        bool hide = pageData.Image == null;
        if (hide)
        {
            fullTextGameObject.SetActive(hide);
            partialTextGameObject.SetActive(!hide);
            fullText.SetValue(pageData.Text);
            partialText.SetValue(null);
            imageRenderer.enabled = false;
        }
        else
        {
            fullTextGameObject.SetActive(hide);
            partialTextGameObject.SetActive(!hide);
            partialText.SetValue(pageData.Text);
            fullText.SetValue(null);
            imageRenderer.enabled = true;
        }

        // ShowPage activates the window itself, so the SetActive in SetData repeats a state
        // already set.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the texts and image but not the active state. Close is the method that also
    /// deactivates the window.
    /// </summary>
    private void Clear()
    {
        CurrentInfoWindowData = null;
        fullText.SetValue(null);
        partialText.SetValue(null);
        imageRenderer.enabled = false;
    }

    public void Close()
    {
        Clear();
        gameObject.SetActive(false);
    }
}
