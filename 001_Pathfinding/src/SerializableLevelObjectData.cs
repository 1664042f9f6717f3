/// <summary>
/// Represents the serializable level object data.
/// </summary>
public class SerializableLevelObjectData
{
    #region Constructors

    /// <summary>
    /// A parameterless constructor is required by XmlSerializer.
    /// </summary>
    public SerializableLevelObjectData()
    {
    }

    public SerializableLevelObjectData( string prefabName,
                                        object serializedData )
    {
        PrefabName = prefabName;
        ObjectData = serializedData;
    }

    #endregion

    /// <summary>
    /// Prefab name which should be used to spawn this object.
    /// </summary>
    public string PrefabName
    {
        get;
        set;
    }

    /// <summary>
    /// Must be an instance of one of the types supplied to XmlSerializer, or serialization fails.
    /// </summary>
    public object ObjectData
    {
        get;
        set;
    }
}
