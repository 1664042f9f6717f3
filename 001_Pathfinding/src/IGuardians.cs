/// <summary>
/// A guardians structure; kept apart by StructuresCollection.
/// </summary>
public interface IGuardians : IStructure, IDestroyable, IDestroyed
{
}
