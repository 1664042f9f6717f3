using System;

/// <summary>
/// Build button tool tip data
/// </summary>
[Serializable]
public class ToolTipData
{
    #region Constructors and destructors

    /// <summary>
    /// AdditionalConditions is never null; it starts as an empty array.
    /// </summary>
    public ToolTipData()
    {
        AdditionalConditions = new ICondition[0];
    }

    public ToolTipData(
        string caption, string captionKey, bool captionTextFromTechnology,
        string information, string informationKey, bool informationFromTechnology, 
        TechnologyName technologyName, ICondition[] additionalRequirements) : this()
    {
        // All three sections are shown by default when built from code.
        hasCost = true;
        hasRequirements = true;
        hasInfo = true;

        this.caption = caption;
        this.captionKey = captionKey;
        this.captionTextFromTechnology = captionTextFromTechnology;
        this.information = information;
        this.informationKey = informationKey;
        this.informationTextFromTechnology = informationFromTechnology;

        this.technologyName = technologyName;

        // A null list of extra requirements keeps the empty array.
        if (additionalRequirements != null)
        {
            AdditionalConditions = additionalRequirements;
        }
    }

    #endregion

    #region Fields
    public string caption;
    public string captionKey = string.Empty;
    public bool captionTextFromTechnology = true;

    public string information;
    public string informationKey = string.Empty;
    public bool informationTextFromTechnology = true;

    public bool hasCost = true;
    public bool hasRequirements = true;
    public bool hasInfo = true;
    
    public TechnologyName technologyName;

    #endregion

    #region Public properties
    
    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <value>
    /// The caption.
    /// </value>
    public string Caption
    {
        get { return caption; }
    }

    /// <summary>
    /// Gets a value indicating whether [caption text from technology].
    /// </summary>
    /// <value>
    /// <c>true</c> if [caption text from technology]; otherwise, <c>false</c>.
    /// </value>
    public bool CaptionTextFromTechnology
    {
        get { return captionTextFromTechnology; }
    }

    /// <summary>
    /// Gets the information.
    /// </summary>
    /// <value>
    /// The information.
    /// </value>
    public string Information
    {
        get { return information; }
    }

    /// <summary>
    /// Gets a value indicating whether [information text from technology].
    /// </summary>
    /// <value>
    /// <c>true</c> if [information text from technology]; otherwise, <c>false</c>.
    /// </value>
    public bool InformationTextFromTechnology
    {
        get { return informationTextFromTechnology; }
    }

    public bool HasCost
    {
        get { return hasCost; }
    }

    public bool HasInfo
    {
        get { return hasInfo; }
    }

    public bool HasRequirements
    {
        get { return hasRequirements; }
    }

    /// <summary>
    /// Gets the name of the technology.
    /// </summary>
    /// <value>
    /// The name of the technology.
    /// </value>
    public TechnologyName TechnologyName
    {
        get { return technologyName; }
    }

    /// <summary>
    /// Gets the additional requirements.
    /// </summary>
    /// <value>
    /// The additional requirements.
    /// </value>
    public ICondition[] AdditionalConditions { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether this instance is initialized.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
    /// </value>
    public bool IsInitialized { get; protected set; }


    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Initialize()
    {
        if (IsInitialized)
        {
            return;
        }
        IsInitialized = true;

        // A key lookup fills the caption, but the technology name has the last word: when
        // CaptionTextFromTechnology is set, the translation replaces it. With no translation, the
        // caption becomes the enum name.
        if (!string.IsNullOrEmpty(captionKey))
        {
            caption = GameRoot.Instance.TextManager.GetText(captionKey);
        }
        
        // TryGetTranslation writes to caption through out even when it fails, so the fallback line
        // must follow.
        if (captionTextFromTechnology && 
            !GameRoot.Instance.TechnologyNameTranslator.TryGetTranslation(technologyName, out caption))
        {
            caption = technologyName.ToString();
        }

        if (!string.IsNullOrEmpty(informationKey))
        {
            information = GameRoot.Instance.TextManager.GetText(informationKey);
        }

        // Same for the information text: a technology lookup replaces the key text, and a failed
        // lookup leaves it empty.
        if (informationTextFromTechnology && !GameRoot.Instance.TechnologyDataManager.GetInformation(technologyName, out information))
        {
            information = string.Empty;
        }
    }
    #endregion
}
