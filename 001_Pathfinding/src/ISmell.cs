/// <summary>
/// Destroyable smell whose value is advanced by elapsed time steps.
/// </summary>
public interface ISmell : IDestroyed
{
    float Value { get; }
    void Update(float dTime);
}
