/*
 * Level object data loader for its supported types: checks whether it can load, loads to an
 * object, and lists serialization objects.
 */
using System;
public interface ILevelObjectDataLoader
{
    Type[] SupportedTypes { get; }
    bool CanLoad(SerializableLevelObjectData obj);
    object Load(SerializableLevelObjectData obj);
    SerializableLevelObjectData[] GetSerializationObjects();
}
