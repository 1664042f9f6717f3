/// <summary>
/// Thing with a total and a remaining lifetime and a switchable decaying flag.
/// </summary>
public interface IDecayable
{
    float Lifetime { get; }
    float LifeTimeLeft { get; }
    bool IsDecaying { get; set; }
}
