/*
 * Builds the orders menu shown for a huge spider: a health bar bound to the spider's
 * HealthProgress, a caption with its display name, a cancel button and a background. Initialize
 * must be called exactly once, before OnStart, which throws otherwise; it builds the model and
 * hands it to a provider stored in the base class property.
 */
using System;
using UnityEngine;

public class HugeSpiderOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent
{
    public HugeSpiderComponent HugeSpiderComponent
    {
        get;
        protected set;
    }

    private OrdersMenuModelProvider ordersMenuModelProvider
    {
        get; set;
    }

    private IOrdersMenuModel MainOrdersMenuModel
    {
        get;
        set;
    }

    public string MenuCaption
    {
        get;
        set;
    }

    public string CharactersCountDisplayFormat
    {
        get;
        set;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (HugeSpiderComponent == null)
        {
            throw new GameException("Got to be initialized before Start");
        }
    }

    public void Initialize(HugeSpiderComponent hugeSpiderComponent, string menuCaption)
    {
        // A second call throws instead of replacing the bound spider or model.
        if (HugeSpiderComponent != null)
        {
            throw new GameException("Already initialized");
        }
        if (hugeSpiderComponent == null)
        {
            throw new ArgumentNullException("hugeSpiderComponent");
        }
        if (menuCaption == null)
        {
            throw new ArgumentNullException("menuCaption");
        }

        HugeSpiderComponent = hugeSpiderComponent;

        MenuCaption = menuCaption;

        MainOrdersMenuModel = CreateMainOrdersMenuModel();

        // The same provider is stored in the base class property and in the private one.
        OrdersMenuModelProvider = ordersMenuModelProvider = new OrdersMenuModelProvider(HugeSpiderComponent, MainOrdersMenuModel);
    }

    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel itemModel = new OrdersMenuModel();

        GUIModel characterHealthModel = new GUIModel();
        // The health bar follows the spider's binding directly, so health changes show without
        // extra wiring.
        characterHealthModel.Bindings.Add(HugeSpiderComponent.HealthProgress);
        itemModel.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, characterHealthModel));

        string charactersCaptionFormat = GameRoot.Instance.Config.OrdersMenuCharactersCaptionFormat;

        // The caption reads displayName from the spider, which Start has already resolved from its
        // text key.
        itemModel.Add(new CaptionOrdersMenuItem(HugeSpiderComponent.displayName));
        itemModel.Add(new CancelButtonOrdersMenuItem());

        itemModel.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterBackground, new GUIModel()));

        return itemModel;
    }
}
