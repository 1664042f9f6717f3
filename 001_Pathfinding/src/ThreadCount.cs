/// <summary>
/// Positive values equal the thread count and None is 0. The automatic modes are negative so they
/// never clash with a count.
/// </summary>
public enum ThreadCount
{
	// No multithreading used
	None = 0,
	
	// 1 thread in total
	One = 1,
	// 2 threads in total
	Two = 2,
	// 3 threads in total
	Three = 3,
	// 4 threads in total
	Four = 4,
	// 5 threads in total
	Five = 5,
	// 6 threads in total
	Six = 6,
	// 7 threads in total
	Seven = 7,
	// 8 threads in total
	Eight = 8,
	
	// Pathfinder will be able to run at all times, using up to 100% of a core.
	AutomaticLowLoad = -1,
	
	// System will use all threads when requested
	AutomaticHighLoad = -2,
}
