using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Component for dragon character menu model provider.</summary>
public class DragonOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent
{
    #region Inspector properties

    /// <summary>Caption of menu.</summary>
    public string MenuCaption { get; set; }

    /// <summary>Format for characters count display.</summary>
    /// <remarks>First argument stands for currently active characters, second argument stands for all characters.</remarks>
    public string CharactersCountDisplayFormat { get; set; }

    /// <summary>
    /// Model provider for the menu
    /// </summary>
    private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }

    /// <summary>Main dragon menu model.</summary>
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    /// <summary>Dragon the menu belongs to.</summary>
    public DragonComponent DragonComponent { get; protected set; }

    #endregion

    #region Protected methods

    /// <summary>
    /// Called on start
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        // Initialize must run before Start, since the menu model is built from the dragon's health
        // and stamina bindings.
        if (this.DragonComponent == null)
        {
            throw new GameException("Got to be initialized before Start");
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Initialize giving dragonController
    /// </summary>
    /// <param name="dragonComponent"></param>
    /// <param name="menuCaption"></param>
    public void Initialize(DragonComponent dragonComponent, string menuCaption)
    {
        // Initialize is one-shot; a second call would replace the provider and model that the menu
        // already uses.
        if (this.DragonComponent != null)
        {
            throw new GameException("Already initialized");
        }

        if (dragonComponent == null)
        {
            throw new ArgumentNullException("dragonComponent");
        }

        if (menuCaption == null)
        {
            throw new ArgumentNullException("menuCaption");
        }

        this.DragonComponent = dragonComponent;
        this.MenuCaption = menuCaption;
        // This needs DragonComponent to be set, because building the model reads its progress
        // bindings and display name.
        this.MainOrdersMenuModel = this.CreateMainOrdersMenuModel();

        // One instance is stored in both the private field and the inherited provider property, so
        // both refer to the same provider.
        this.OrdersMenuModelProvider = this.ordersMenuModelProvider =
            new OrdersMenuModelProvider(this.DragonComponent, this.MainOrdersMenuModel);
    }

    /// <summary>
    /// Create menu of dragon characters
    /// </summary>
    /// <returns></returns>
    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        var model = new OrdersMenuModel();

        {
            // Each block wraps one binding in its own GUIModel, so health and stamina update
            // independently.
            var progress = new GUIModel();
            progress.Bindings.Add(this.DragonComponent.HealthProgress);
            model.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, progress));
        }

        {
            var progress = new GUIModel();
            progress.Bindings.Add(this.DragonComponent.StaminaProgress);
            model.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterEnergy, progress));
        }

        {
            var format = GameRoot.Instance.Config.OrdersMenuCharactersCaptionFormat;
            // The caption shows the dragon's display name, not the menu caption passed to
            // Initialize.
            model.Add(new CaptionOrdersMenuItem(this.DragonComponent.displayName));
        }

        // Items are added in display order: health, stamina, caption, cancel, then background.
        model.Add(new CancelButtonOrdersMenuItem());
        model.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterBackground, new GUIModel()));

        return model;
    }

    #endregion
}
