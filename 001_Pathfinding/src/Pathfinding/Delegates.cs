/*
 * Callback types taking a GraphNode; INavmesh.GetNodes accepts the bool-returning form.
 */
namespace Pathfinding {
	public delegate void GraphNodeDelegate (GraphNode node);

	public delegate bool GraphNodeDelegateCancelable (GraphNode node);
}
