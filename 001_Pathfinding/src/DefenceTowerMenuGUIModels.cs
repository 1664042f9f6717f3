/// <summary>
/// Keys for the three defence tower upgrade entries: fear, slow and flame.
/// </summary>
public enum DefenceTowerMenuGUIModels
{
    FearTowerUpgrade,
    SlowTowerUpgrade,
    FlameTowerUpgrade,
}
