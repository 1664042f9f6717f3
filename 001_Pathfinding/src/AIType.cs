/// <summary>
/// Bit-flag AI categories: each member takes its own bit, from 1 up to 64, so members can be
/// OR-combined.
/// </summary>
public enum AIType
{
	Predator = 1 << 0,
	CreepsObjectsCarrier = 1 << 1,
	Pest = 1 << 2,
	Worker = 1 << 3,
	Guardian = 1 << 4,
	Herd = 1 << 5,
    Neutral = 1 << 6
}
