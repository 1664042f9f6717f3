/// <summary>
/// A tech lab structure; kept apart by StructuresCollection.
/// </summary>
public interface ITechLab : IStructure, IDestroyable, IDestroyed
{
}
