/*
 * Drives a paged information window. SetData stores the pages, resets to the first page and shows
 * it, or clears the window when there is nothing to show. The previous and next buttons shift
 * currentPageIndex and redraw through ShowPage. The ok button closes the window and raises
 * OkClicked. Awake checks the inspector references, then registers one action model per button in
 * the global GUI models manager and ties each button object to its model by name. A page with an
 * image shows the partial text beside the image; a page without one shows the full-width text.
 */
using System;

using UnityEngine;

public class InfoWindowComponent : MonoBehaviour
{
    public event EventHandler OkClicked;

    public GameObject fullTextGameObject;

    public UITextSimpleValueComponent fullText;

    public GameObject partialTextGameObject;

    public UITextSimpleValueComponent partialText;

    public Renderer imageRenderer;

    public TextMesh pageCounterTextMesh;

    /// <summary>
    /// {0} is the one-based page number and {1} the page count, so index 1 of 3 pages gives "2/3".
    /// </summary>
    public string pageCounterFormat = "{0}/{1}";

    public ControlComponent previousButton;

    /// <summary>
    /// Key under which the previous button's model is registered. Awake rejects null or empty
    /// names, and the same string is given to the button's components.
    /// </summary>
    public string previousButtonModelToRegisterName = "InfoWindowPreviousButtonGUIModel";

    public ControlComponent nextButton;

    public string nextButtonModelToRegisterName = "InfoWindowNextButtonGUIModel";

    public ControlComponent okButton;

    public string okButtonModelToRegisterName = "InfoWindowOkButtonGUIModel";

    /// <summary>
    /// Holds the pages being shown. It is null after Clear, so ShowPage may run only after SetData
    /// has stored at least one page.
    /// </summary>
    private IInfoWindowData CurrentInfoWindowData { get; set; }

    /// <summary>
    /// Zero-based index into Pages. SetData resets it to 0, and the page actions change it by one.
    /// </summary>
    private int currentPageIndex;

    /// <summary>
    /// Every reference is checked before any model is registered, so a misconfigured window throws
    /// on the first missing reference and registers nothing.
    /// </summary>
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
        if (pageCounterTextMesh == null)
        {
            throw new NullReferenceException("pageCounterTextMesh");
        }
        if (String.IsNullOrEmpty(previousButtonModelToRegisterName))
        {
            throw new GameException("previousButtonModelToRegisterName must not be empty");
        }
        if (String.IsNullOrEmpty(nextButtonModelToRegisterName))
        {
            throw new GameException("nextButtonModelToRegisterName must not be empty");
        }
        if (String.IsNullOrEmpty(okButtonModelToRegisterName))
        {
            throw new GameException("okButtonModelToRegisterName must not be empty");
        }
        if (previousButton == null)
        {
            throw new NullReferenceException("previousButton");
        }
        if (nextButton == null)
        {
            throw new NullReferenceException("nextButton");
        }
        if (okButton == null)
        {
            throw new NullReferenceException("okButton");
        }

        // The model wraps the PreviousPageAction callback. Both added components receive the name
        // the model was registered under, which links the button object to that model. The next
        // and ok blocks below repeat this pattern.
        GUIModel previousButtonModel = new SimpleActionButtonGUIModel(PreviousPageAction);
        GameRoot.Instance.GUIModelsManager.RegisterModel(previousButtonModelToRegisterName, previousButtonModel);
        {
            SimpleGUIModelNameProviderComponent previousButtonGUIModelProvider = previousButton.gameObject.AddComponent<SimpleGUIModelNameProviderComponent>();
            previousButtonGUIModelProvider.guiModelName = previousButtonModelToRegisterName;

            SimpleActionButtonControlComponent previousbutton = previousButton.gameObject.AddComponent<SimpleActionButtonControlComponent>();
            previousbutton.registeredGUIModelName = previousButtonModelToRegisterName;
        }

        GUIModel nextButtonModel = new SimpleActionButtonGUIModel(NextPageAction);
        GameRoot.Instance.GUIModelsManager.RegisterModel(nextButtonModelToRegisterName, nextButtonModel);
        {
            SimpleGUIModelNameProviderComponent previousButtonGUIModelProvider = nextButton.gameObject.AddComponent<SimpleGUIModelNameProviderComponent>();
            previousButtonGUIModelProvider.guiModelName = nextButtonModelToRegisterName;

            SimpleActionButtonControlComponent nextButtonButton = nextButton.gameObject.AddComponent<SimpleActionButtonControlComponent>();
            nextButtonButton.registeredGUIModelName = nextButtonModelToRegisterName;
        }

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
    /// There is no bounds check here. ShowPage makes the previous button invisible on page 0 and
    /// the next button invisible on the last page, which keeps the index in range when it is
    /// changed through the buttons.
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
    /// Close runs before the event, so handlers find the window already cleared and inactive.
    /// </summary>
    private void OkAction()
    {
        Close();
        if (OkClicked != null)
        {
            OkClicked(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Null data, null Pages or an empty Pages array clears the window, but the window is still
    /// activated below and appears empty with no buttons.
    /// </summary>
    public void SetData(IInfoWindowData infoWindowData)
    {
        CurrentInfoWindowData = infoWindowData;
        currentPageIndex = 0;
        if (CurrentInfoWindowData == null || CurrentInfoWindowData.Pages == null || CurrentInfoWindowData.Pages.Length == 0)
        {
            Clear();
        }
        else
        {
            ShowPage(currentPageIndex);
        }

        gameObject.SetActive(true);
    }

    private void ShowPage(int index)
    {
        // The index is not range-checked. An index outside Pages throws IndexOutOfRangeException.
        IInfoWindowPageData[] infoWindowPagesData = CurrentInfoWindowData.Pages;
        IInfoWindowPageData pageData = infoWindowPagesData[index];

        imageRenderer.sharedMaterial = pageData.Image;
        // hide is true when the page has no image. In that case the full-text object is shown, the
        // partial-text object is hidden and the renderer is disabled. The text that is not in use
        // is set to null.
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

        // With a single page, index 0 is both the first and the last page, so both navigation
        // buttons are hidden.
        nextButton.Visible = index == infoWindowPagesData.Length - 1 ? false : true;

        previousButton.Visible = index == 0 ? false : true;

        // The counter appears only for more than one page. With 3 pages and index 0 it reads
        // "1/3"; with 1 page it is empty.
        if (infoWindowPagesData.Length > 1)
        {
            pageCounterTextMesh.text = String.Format(pageCounterFormat, index + 1, infoWindowPagesData.Length);
        }
        else
        {
            pageCounterTextMesh.text = String.Empty;
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the texts, image, counter and buttons but leaves the active state alone. Close is the
    /// method that also deactivates the window.
    /// </summary>
    private void Clear()
    {
        CurrentInfoWindowData = null;
        fullText.SetValue(null);
        partialText.SetValue(null);
        imageRenderer.enabled = false;
        pageCounterTextMesh.text = String.Empty;

        previousButton.Visible = false;
        nextButton.Visible = false;

        pageCounterTextMesh.text = String.Empty;
    }

    /// <summary>
    /// Also runs from OkAction before OkClicked is raised.
    /// </summary>
    public void Close()
    {
        Clear();
        gameObject.SetActive(false);
    }
}
