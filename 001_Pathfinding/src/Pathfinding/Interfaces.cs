using UnityEngine; 
using System.Collections.Generic;

namespace Pathfinding {
	
	
	/** Interface for pathfinding modifier scripts.
	 * Pathfinding modifiers can be used to modify the paths in ways that are too specific for
	 * the pathfinding script itself to handle.
	 */
	public interface IPathModifier {
		
		/** Defines in which order modifiers are executed. */
		int Priority { get; set; }
		
		/** Input data type for this modifier */
		ModifierData input { get; }
		
		/** Output data type from this modifier */
		ModifierData output { get; }
		
		/**
		 * A function that can take some data from a path and modify it.\n
		 * The output of one modifier is passed to the next one and so on
		 * until it reaches the final modifier. The modifications are done in-place in the 'p'
		 * parameter.\n
		 * Modifiers are executed in the order specified by Priority.
		 * \see ApplyOriginal
		 * \see PreProcess
		*/
		void Apply (Path p, ModifierData source);

		/**
		 * A function that can take some data from a path and modify it.\n
		 * Modifiers are executed in the order specified by Priority.
		 * \see Apply
		 * \see PreProcess
		 */
		void ApplyOriginal (Path p);

		/**
		 * May be called before any Apply calls.
		 * Modifiers are executed in the order specified by Priority.
		 */
		void PreProcess (Path p);
	}

	/** Interface for graphs that can build funnel corridors. */
	public interface IFunnelGraph {
		/// <summary>
		/// The caller supplies the left and right lists, which receive the corridor points. sIndex
		/// and eIndex pick the span of path that the corridor covers.
		/// </summary>
		void BuildFunnelCorridor (List<GraphNode> path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);
		
		/** Add the portal between \a n1 and \a n2 to the left and right lists. */
		void AddPortal (GraphNode n1, GraphNode n2, List<Vector3> left, List<Vector3> right);
	}

	/** Interface for raycasting on graphs */
	public interface IRaycastableGraph {
		/// <summary>
		/// The shorter overloads omit the hint, the hit info or the trace. Like the full overload,
		/// they return whether an obstacle lies between start and end.
		/// </summary>
		bool Linecast (Vector3 start, Vector3 end);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);
		
		/** Returns if there is an obstacle between \a start and \a end on the graph.
		  * \param start First point on the graph.
		  * \param end Second point on the graph.
		  * \param hint The node the \a start point is on, if known.
		  * \param hit More information about the hit is stored here.
		  * \param trace If a list is passed, it will be filled with the nodes which the linecast passed through.
		  */
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}

	/** Interface for handling navmeshes. */
	public interface INavmesh {
		/// <summary>
		/// Visits nodes through del, whose bool result lets the callback cancel the walk.
		/// </summary>
		void GetNodes (GraphNodeDelegateCancelable del);
	}
	
	/** Interface for handling tiled navmeshes. */
	public interface INavmeshHolder {
		
		/** Returns the position of the vertex with the specified index. */
		Int3 GetVertex (int i);
		
		/** Returns the vertex array index for the vertex with index \a index. */
		int GetVertexArrayIndex (int index);

		/** Returns coordinates of the tile with the specified index. */
		void GetTileCoordinates (int tileIndex, out int x, out int z);
	}
	
	/** Derived classes may support updating using GraphUpdateObjects */
	public interface IUpdatableGraph {
		void UpdateArea (GraphUpdateObject o);
		
		void UpdateAreaInit (GraphUpdateObject o);
		
		/// <summary>
		/// Returns the threading the graph needs to apply o. UpdateAreaInit and UpdateArea take the
		/// same object.
		/// </summary>
		GraphUpdateThreading CanUpdateAsync (GraphUpdateObject o);
	}
}
