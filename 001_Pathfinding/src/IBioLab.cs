/// <summary>
/// A bio lab structure; kept apart by StructuresCollection.
/// </summary>
public interface IBioLab : IStructure, IDestroyable, IDestroyed
{
}
