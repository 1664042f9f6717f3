using System.Threading;

namespace Pathfinding.Util
{
    /// <summary>
    /// Simple lockless stack.
    /// Does not take a lock when pushing and only uses a single CAS when popping all items.
    /// Can be used to push items to be processed later by the main unity thread for example.
    /// Note that one thread is required to pop all items periodically or else a memory leak might develop
    /// </summary>
    public class LockFreeStack  {
        public Path head;
		
		public LockFreeStack () {

		}
		
		/// <summary>
		/// Pushes the path to the stack. May be called by any thread.
		/// The next pointer of the path must be null.
		/// </summary>
		public void Push ( Path p ) {
			while (true) {
				p.next = head;
				// CompareExchange installs p only if head still equals the value just copied into
				// p.next. If another Push or PopAll changed head in between, the loop retries with
				// the new head.
				Path r = Interlocked.CompareExchange (ref head,p,p.next);
				if (r == p.next) break;
			}
		}

		/// <summary>Pops the entire stack. May be called by any thread</summary>
		public Path PopAll () {
			// The whole chain is detached in one atomic swap, so items pushed afterwards start a
			// new list.
			return Interlocked.Exchange (ref head, null);
		}
	}
}
