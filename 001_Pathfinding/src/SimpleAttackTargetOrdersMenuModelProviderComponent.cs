/*
 * Provides an orders menu for a SimpleAttackTargetComponent, showing a caption, a health bar and a
 * cancel button. OnStart subscribes to the target's Health and MaxHealth events and feeds them
 * into a DetailedProgressBinding shared with the menu's health GUI model. When health drops to
 * zero or the component is destroyed, DestroyMenu tears down the model and the provider.
 */
using UnityEngine;
using System;

public class SimpleAttackTargetOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent
{

    public SimpleAttackTargetComponent simpleAttackTargetComponent;

    public string caption = "caption";
    public string captionKey = string.Empty;

    private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }

    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    private DetailedProgressBinding HealthProgress { get; set; }

    protected override void OnStart()
    {
        base.OnStart();

        if (simpleAttackTargetComponent == null)
        {
            // Without an assigned target, the one on the same GameObject is used; if none exists,
            // OnStart throws.
            simpleAttackTargetComponent = gameObject.GetComponent<SimpleAttackTargetComponent>();
        }
        if (simpleAttackTargetComponent == null)
        {
            throw new NullReferenceException("simpleAttackTargetComponent");
        }

        simpleAttackTargetComponent.Health.ValueChanged += SimpleAttackTargetHealth_ValueChanged;
        simpleAttackTargetComponent.MaxHealth.ValueChanged += SimpleAttackTargetMaxHealth_ValueChanged;

        // The binding starts from the current values, so the bar is correct before any change
        // event arrives.
        HealthProgress = new DetailedProgressBinding(simpleAttackTargetComponent.Health.Value, simpleAttackTargetComponent.MaxHealth.Value);

        if (!string.IsNullOrEmpty(captionKey))
        {
            caption = GameRoot.Instance.TextManager.GetText(captionKey);
        }        

        MainOrdersMenuModel = CreateMainOrdersMenuModel();

        // The provider goes into the base OrdersMenuModelProvider property and is also kept
        // privately so DestroyMenu can clear and destroy it.
        OrdersMenuModelProvider = ordersMenuModelProvider = new OrdersMenuModelProvider(null, MainOrdersMenuModel);

    }

    private void SimpleAttackTargetHealth_ValueChanged(object sender, ValueChangedEventArgs<int> e)
    {
        HealthProgress.CurrentValue = e.Value;
        if (e.Value <= 0)
        {
            DestroyMenu();
        }
    }

    private void SimpleAttackTargetMaxHealth_ValueChanged(object sender, ValueChangedEventArgs<int> e)
    {
        HealthProgress.MaxValue = e.Value;
    }

    #region MenuModel
    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        UpgradesManager upgradesManager = GameRoot.Instance.UpgradesManager;

        var model = new OrdersMenuModel();

        string structureCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

        model.Add(new CaptionOrdersMenuItem(caption));

        GUIModel healthModel = new GUIModel();

        // The health item's GUI model holds the same binding object that the change handlers
        // update, so the bar follows health as it changes.
        healthModel.Bindings.Add(HealthProgress);

        model.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, healthModel));

        model.Add(new CancelButtonOrdersMenuItem());

        return model;

    }
    #endregion

    private void DestroyMenu()
    {
        // Fields are nulled after teardown, so the second call made from OnDestroy after
        // Destroy(this) skips both blocks.
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
            MainOrdersMenuModel = null;
        }

        if (ordersMenuModelProvider != null)
        {
            ordersMenuModelProvider.OrdersMenuModel = null;
            ordersMenuModelProvider.Destroy();
            ordersMenuModelProvider = null;           
        }

        Destroy(this);
    }

    private void OnDestroy()
    {
        DestroyMenu();
    }
}
