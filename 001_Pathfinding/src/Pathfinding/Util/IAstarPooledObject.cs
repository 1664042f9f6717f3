/*
 * Declares one hook, OnEnterPool, for objects that are kept in a pool.
 */
namespace Pathfinding.Util {
	public interface IAstarPooledObject {
		void OnEnterPool ();
	}
}
