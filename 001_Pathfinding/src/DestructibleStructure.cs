using System;
using UnityEngine;

/// <summary>
/// Разрушаемая структура.
/// </summary>
public class DestructibleStructure : Structure
{
    private OrdersMenuModelProvider ordersMenuModelProvider;

    /// <summary>
    /// Destructible structure object inner constructor.
    /// </summary>
    /// <param name="gameObject">Unity 3D game object.</param>
    /// <param name="orientation">Structure orientation.</param>
    /// <param name="prebuildData">Structure prebuild data.</param>
    /// <param name="notificationPosition">Notification world 3D coordinates.</param>
    /// <param name="health">Structure health.</param>
    public DestructibleStructure(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, IVector3 notificationPosition, float health)
        : base(gameObject, orientation, prebuildData)
    {
        // Health starts full, with the current value equal to the maximum.
        HealthProgressBinding = new DetailedProgressBinding(health, health);
        HealthGUIModel = new GUIModel();
        HealthGUIModel.Bindings.Add(HealthProgressBinding);

        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        // The provider must exist before this call, because RecreateOrdersMenus assigns the new
        // menu to it.
        RecreateOrdersMenus();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
        // After the provider is reset, the main menu is put back in place.
        OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;

        // The check runs only after the menus are built, so a null argument throws from a partly
        // set up object. The value is not stored anywhere.
        if (notificationPosition == null)
        {
            throw new ArgumentNullException("notificationPosition");
        }
    }

    /// <summary>
    /// Модель главного меню.
    /// </summary>
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    /// <summary>
    /// Прогресс ХП конструкции.
    /// </summary>
    public DetailedProgressBinding HealthProgressBinding { get; protected set; }

    /// <summary>
    /// Модель GUI ХП конструкции.
    /// </summary>
    private GUIModel HealthGUIModel { get; set; }

    #region Обработчики событий

    #region OrdersMenuModelProvider_Reseted
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }
    #endregion

    #endregion

    #region Компоненты моделей и представлений

    #region OrdersMenuModel

    #region MainOrdersMenuModel

    /// <summary>
    /// Метод создания главного меню.
    /// </summary>
    /// <returns></returns>
    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel result = new OrdersMenuModel();

        string caption = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

        result.Add(new StructuresCaptionOrdersMenuItem(this));

        // The health bar is shown with the same GUI slot that characters use.
        result.Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, HealthGUIModel));

        return result;
    }

    #endregion

    #region OrdersMenuModelPovider

    /// <summary>
    /// Metod, that recreates orders menu model.
    /// </summary>
    private void RecreateOrdersMenus()
    {
        // The previous menu model is destroyed before it is replaced.
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
        }

        MainOrdersMenuModel = CreateMainOrdersMenuModel();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    #endregion 

    #endregion 

    #endregion 

    #region Поведения

    #region Повреждения
    /// <summary>
    /// Нанести повреждение.
    /// </summary>
    /// <param name="inflictor"></param>
    /// <param name="damage"></param>
    public void SufferDamage(object inflictor, float damage)
    {
        // Damage is subtracted with no clamp here. Negative damage raises health.
        HealthProgressBinding.CurrentValue -= damage;
    }
    #endregion 

    #endregion 
}
