using System;
using UnityEngine;

/// <summary>
/// Класс сборщика плодов.
/// </summary>
public class FruitCollector : Structure, IExtractor
{
    /// <summary>
    /// Событие обновления режима работы.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<bool>> IsWorkingChanged;
    /// <summary>
    /// Событие добычи плода.
    /// </summary>
    public event EventHandler<FruitExtractedEventArgs> FruitExtracted;

    private IVector3 throwingPoint;
    private float radius;

    private OrdersMenuModelProvider ordersMenuModelProvider;

    /// <summary>
    /// Конструктор строения размещённого в мире.
    /// </summary>
    /// <param name="gameObject">Игровой объект в Unity 3d.</param>
    /// <param name="orientation">Ориентации в пространстве.</param>
    /// <param name="prebuildData">Данные строения.</param>
    /// <param name="throwingPoint">Точка швыряния фруктов.</param>
    /// <param name="radius">Радиус швыряния фруктов.</param>
    /// <param name="demolishable">Можно ли снести структуру.</param>
    public FruitCollector(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, IVector3 throwingPoint, float radius, bool demolishable)
        : base(gameObject, orientation, prebuildData)
    {
        // This must be set before the menu is built, because the menu reads it to decide whether
        // to show the demolish item.
        IsDemolishable = demolishable;

        IsWorkingGUIModel = new OnOffControlGUIModel();
        // IsOn is set before the handler is subscribed, so turning the collector on at the start
        // raises no event.
        IsWorkingGUIModel.IsOn = true;
        IsWorkingGUIModel.OnOffBinding.IsOnChanged += IsWorkingOnOffIsOn_Changed;

        this.throwingPoint = throwingPoint;
        this.radius = radius;

        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        RecreateOrdersMenus();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
        OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;
    }

    /// <summary>
    /// Модель главного меню.
    /// </summary>
    private IOrdersMenuModel MainOrdersMenuModel { get; set; }

    /// <summary>
    /// Прогресс следующего улучшения.
    /// </summary>
    private TechnologyConditionTimeBasedProgressState NextLevelUpgradeProgressState { get; set; }

    #region Управление работой

    /// <summary>
    /// Возвращает режим работы.
    /// </summary>
    public bool IsWorking
    {
        get
        {
            return IsWorkingGUIModel.IsOn;
        }
    }

    /// <summary>
    /// Модель включения и выключения.
    /// </summary>
    private OnOffControlGUIModel IsWorkingGUIModel { get; set; }

    #endregion

    /// <summary>
    /// Закрытое свойство, определяющее, можно ли снести структуру.
    /// </summary>
    private bool IsDemolishable { get; set; }

    /// <summary>
    /// Проверяет готов ли строение принять фрукт.
    /// </summary>
    /// <returns></returns>
    public bool CanReceiveFruits()
    {
        // Unlike Extractor, storage capacity is not checked here; only the on/off switch matters.
        return IsWorking;
    }

    #region Обработчики событий

    #region IsOn_Changed

    /// <summary>
    /// Переключает режим работы.
    /// </summary>
    private void IsWorkingOnOffIsOn_Changed(object sender, ValueChangedEventArgs<bool> e)
    {
        if (IsWorkingChanged != null)
        {
            IsWorkingChanged(this, new ValueChangedEventArgs<bool>(e.Value));
        }
    }

    #endregion

    #region OrdersMenuModelProvider_Reseted
    private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
    {
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }
    #endregion

    #endregion

    #region Компоненты моделей и представлений

    #region MainOrdersMenuModel

    /// <summary>
    /// Метод создания модели меню игрока.
    /// </summary>
    /// <returns></returns>
    private IOrdersMenuModel CreateMainOrdersMenuModel()
    {
        OrdersMenuModel result = new OrdersMenuModel();

        string caption = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

        result.Add(new StructuresCaptionOrdersMenuItem(this));
        result.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsWorkingGUIModel));
        result.Add(new CancelButtonOrdersMenuItem());

        if (IsDemolishable)
        {
            result.Add(new DemolishStructureOrdersMenuItem(this));
        }

        return result;
    }

    #endregion

    #region OrdersMenuModelPovider

    /// <summary>
    /// Metod, that recreates orders menu model.
    /// </summary>
    private void RecreateOrdersMenus()
    {
        if (MainOrdersMenuModel != null)
        {
            MainOrdersMenuModel.Destroy();
        }

        MainOrdersMenuModel = CreateMainOrdersMenuModel();
        ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
    }

    #endregion

    #endregion

    #region Поведения

    /// <summary>
    /// Возвращает координаты швыряния фруктов.
    /// </summary>
    /// <returns></returns>
    public IVector3 GetThrowingPoint()
    {
        // The point is chosen at random inside a square of half-side radius around the throwing
        // point, at the same height.
        return new Vector3Wrapper(throwingPoint.Vector3 + new Vector3((UnityEngine.Random.value * 2.0f - 1.0f) * radius, 0f, (UnityEngine.Random.value * 2.0f - 1.0f) * radius));
    }

    /// <summary>
    /// Возвращает координаты швыряния фруктов ближайшие к данной позиции.
    /// </summary>
    /// <returns></returns>
    public UnityEngine.Vector3 GetClosestThrowingPoint(UnityEngine.Vector3 position)
    {
        Vector3 throwingPosition = throwingPoint.Vector3;

        position.y = throwingPosition.y;
        Vector3 toPosition = position - throwingPosition;
        // Positions outside the circle are pulled onto its edge. Positions inside it are kept, at
        // the throwing point's height.
        if (toPosition.sqrMagnitude >= radius * radius)
        {
            return throwingPosition + toPosition.normalized * radius;
        }

        return position;
    }

    /// <summary>
    /// Извлекает фрукт.
    /// </summary>
    /// <param name="fruit"></param>
    public void ExtractFruit(IFruit fruit)
    {
        if (fruit == null)
        {
            throw new ArgumentNullException("fruit");
        }

        if (fruit.IsDestroyed)
        {
            return;
        }

        if (fruit.CollectibleType != CollectibleType.BioFruit)
        {
            fruit.Explode();
            return;
        }

        // Subscribers receive the fruit before it is exploded.
        if (FruitExtracted != null)
        {
            FruitExtracted(this, new FruitExtractedEventArgs(fruit));
        }

        fruit.Explode();
    }

    #region Обновление

    /// <summary>
    /// Обновление состояния.
    /// </summary>
    /// <param name="dTime"></param>
    public override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);
    }

    #endregion

    #endregion

    #region Классы

    /// <summary>
    /// Класс для хранения данных для события фрукт был извлечён.
    /// </summary>
    public class FruitExtractedEventArgs : EventArgs
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="fruit"></param>
        public FruitExtractedEventArgs(IFruit fruit)
        {
            Fruit = fruit;
        }

        /// <summary>
        /// Извлечённый плод.
        /// </summary>
        public IFruit Fruit { get; protected set; }
    }

    #endregion
}
