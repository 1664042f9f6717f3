/// <summary>
/// Like StructureGeneratorComponent, but exposes the generated structure as its own type T.
/// </summary>
public abstract class StructureGeneratorComponent<T> : StructureGeneratorComponent where T : IStructure
{
    /// <summary>
    /// The generated structure as T; default(T) before generation.
    /// </summary>
    public new T Structure
    {
        get { return base.Structure == null ? default(T) : (T)base.Structure; }
    }
}
