/*
 * Builds the orders menu shown when an EvilWorm is selected. Initialize must be called exactly
 * once, before Start: it stores the worm and caption, builds the main menu model, and wraps that
 * model in an OrdersMenuModelProvider that is kept privately and also assigned to the inherited
 * OrdersMenuModelProvider. The menu model holds a health bar bound to the worm's HealthProgress, a
 * caption with its displayName, a cancel button and a background item.
 */
using System;
using UnityEngine;
/// <summary>
/// Represents a menu that will be presented when an EvilWorm is selected.
/// </summary>
public class EvilWormOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent
{
    public EvilWormOrdersMenuModelProviderComponent()
    { }
    
    // set by Initialize
    public EvilWormComponent EvilWormComponent { get; protected set; }
        
    public string MenuCaption { get; set; }
    public string CharactersCountDisplayFormat { get; set; }

    private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }
    
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }


    protected override void OnStart()
    {
        base.OnStart();
        // Initialize must have run before Start, because it is what sets the worm and the menu
        // provider.
        if (EvilWormComponent == null)
        { throw new GameException("Got to be initialized before Start"); }
    }    
    
    public void Initialize(EvilWormComponent evilWorm, string menuCaption)
    {
        // A second call is rejected, so the worm and the menu built for it stay fixed once set.
        if (EvilWormComponent != null)
        { throw new GameException("Already initialized"); }
        
        if (evilWorm == null)
        { throw new ArgumentNullException("evilWorm"); }
        if (menuCaption == null)
        { throw new ArgumentNullException("menuCaption"); }

        EvilWormComponent = evilWorm;
        MenuCaption = menuCaption;

        // This runs after the worm is stored because the menu items read its HealthProgress and
        // displayName.
        MainOrdersMenuModel = CreateMainOrdersMenuModel();

        OrdersMenuModelProvider = ordersMenuModelProvider = new OrdersMenuModelProvider(EvilWormComponent, MainOrdersMenuModel);
    }
        
    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel mainMenuModel = new OrdersMenuModel();
        
        GUIModel CharacterBarFillGUIModel = new GUIModel();
        // The health bar's GUI model is bound to the worm's HealthProgress, so the bar follows
        // that value.
        CharacterBarFillGUIModel.Bindings.Add(EvilWormComponent.HealthProgress);
        mainMenuModel.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, CharacterBarFillGUIModel));
        
        string charactersCaptionFormat = GameRoot.Instance.Config.OrdersMenuCharactersCaptionFormat;
        
        mainMenuModel.Add(new CaptionOrdersMenuItem(EvilWormComponent.displayName));
        
        mainMenuModel.Add(new CancelButtonOrdersMenuItem());
        
        mainMenuModel.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterBackground, new GUIModel()));
        
        return mainMenuModel;
    }
}
