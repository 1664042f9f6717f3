/// <summary>
/// Optional special ability with flags for readiness and for being in progress.
/// </summary>
public interface ISpecialAI
{
    bool HasSpecial { get; }

    bool IsSpecialing { get; }
    bool IsSpecialReady { get; }

    void DoSpecial(object data);
}
