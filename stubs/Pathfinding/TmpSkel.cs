using UnityEngine;
public class AstarPath : MonoBehaviour {}
public class Seeker : MonoBehaviour {}
public class GraphUpdateScene : MonoBehaviour {}
public class StartEndModifier {}
namespace Pathfinding {
 public class NavGraph {} public class GridGraph : NavGraph {} public class GraphNode {} public class GridNode : GraphNode {}
 public struct Int3 {} public struct NNInfo {} public class NNConstraint {} public class Path {} public class ABPath : Path {}
 public abstract class MonoModifier : MonoBehaviour { public virtual void Apply(Path p, ModifierData d){} public virtual ModifierData input {get{return 0;}} public virtual ModifierData output {get{return 0;}} } public abstract class PathModifier { public virtual void Apply(Path p, ModifierData d){} public virtual ModifierData input {get{return 0;}} public virtual ModifierData output {get{return 0;}}} public class TagMask {} public class GraphUpdateObject {}
 public class GraphHitInfo {} public struct Progress {} public static class AstarMath {} public static class ModifierConverter {}
 public class AstarData {}
 namespace Util { public struct Guid {} }
}
