using System;

/// <summary>
/// Сообщение о том что на карте появился новый фрукт
/// </summary>
public class FruitAppearedMessage
{
    #region Properties

    #region Fruit
    public IFruit Fruit { get; protected set; }
    #endregion Fruit

    #endregion Properties

    #region Constructors

    #region FruitAppearedMessage
    /// <summary>
    /// Null is rejected with ArgumentNullException naming "fruit", so Fruit is never null after
    /// construction.
    /// </summary>
    public FruitAppearedMessage(IFruit fruit)
    {
        if(fruit == null)
        {
            throw new ArgumentNullException("fruit");
        }
        Fruit = fruit;
    }
    #endregion FruitAppearedMessage

    #endregion Constructors
}
