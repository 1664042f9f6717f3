/// <summary>
/// Keys for guardian menu entries: worker and guardian conversions and the three shot upgrades.
/// </summary>
public enum GuardiansMenuGUIModels
{
    WorkerToGuardianConversion,
    CheapShotUpgrade,
    MultiShotUpgrade,
    StrongShotUpgrade,
    GuardianToWorkerConversion,
}
