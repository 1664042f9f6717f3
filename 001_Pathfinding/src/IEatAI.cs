/// <summary>
/// Eating ability: angle and distance limits, an edibility check, and Eat.
/// </summary>
public interface IEatAI
{
    float EatFruitAngle { get; }
    float EatFruitDistance { get; }
    bool IsEatable(IFruit fruit);
    void Eat(IFruit fruit);
}
