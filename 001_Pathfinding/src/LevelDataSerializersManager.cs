/*
 * Turns level objects into one XML string and back by pooling registered loaders. Each loader
 * added through AddSerializer supplies extra types for the XmlSerializer and, when saving, the
 * objects to write. When loading, each deserialized entry goes to the first loader whose CanLoad
 * accepts it. Both directions build the serializer from the loaders' SupportedTypes, so loaders
 * must be registered before either call, and entries of types no current loader lists cannot be
 * read back.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Manages serialization of objects on current level.
/// </summary>
public class LevelDataSerializersManager
{
    public LevelDataSerializersManager()
    {
        LevelObjectDataLoaders = new List<ILevelObjectDataLoader>();
    }

    private List<ILevelObjectDataLoader> LevelObjectDataLoaders { get; set; }

    public string Serialize()
    {
        List<System.Type> typesToBeSerialized = new List<System.Type>( LevelObjectDataLoaders.Count );
        List<SerializableLevelObjectData> objectsToBeSerialized = new List<SerializableLevelObjectData>();
        foreach ( var levelObjectDataLoader in LevelObjectDataLoaders )
        {
            typesToBeSerialized.AddRange( levelObjectDataLoader.SupportedTypes );
            objectsToBeSerialized.AddRange( levelObjectDataLoader.GetSerializationObjects() );
        }

        // The loaders' types are passed as extra known types so that subclass instances, or values
        // held in ObjectData, can be written; with no loaders the output holds an empty array.
        var serializer = new XmlSerializer( typeof( SerializableLevelObjectData[] ),
                                            typesToBeSerialized.ToArray() );
        using ( var writer = new StringWriter() )
        {
            serializer.Serialize( writer, objectsToBeSerialized.ToArray() );
            return writer.ToString();
        }
    }

    public void Deserialize( string data )
    {
        List<System.Type> typesToBeDeserialized = new List<System.Type>( LevelObjectDataLoaders.Count );
        foreach ( var loader in LevelObjectDataLoaders )
        {
            typesToBeDeserialized.AddRange( loader.SupportedTypes );
        }

        XmlSerializer serializer = new XmlSerializer( typeof( SerializableLevelObjectData[] ),
                                                      typesToBeDeserialized.ToArray() );

        using ( var reader = new StringReader( data ) )
        {
            // Entries are loaded in saved order; an entry no loader accepts throws GameException,
            // so later entries are skipped while earlier ones stay loaded.
            var serializedObjects = serializer.Deserialize( reader ) as SerializableLevelObjectData[];
            foreach ( var serializedObject in serializedObjects )
            {
                ILevelObjectDataLoader deserializer = FindProperSerializer( serializedObject );
                if ( deserializer == null )
                {
                    throw new GameException( "Cannot find deserializer for prefab named " + serializedObject.PrefabName );
                }

                deserializer.Load( serializedObject );
            }
        }
    }

    /// <summary>
    /// Registration order settles overlaps: the first loader that accepts the entry wins, and null
    /// means none did.
    /// </summary>
    private ILevelObjectDataLoader FindProperSerializer( SerializableLevelObjectData serializedLevelObject )
    {
        foreach ( var levelObjectDataLoader in LevelObjectDataLoaders )
        {
            if ( levelObjectDataLoader.CanLoad( serializedLevelObject ) )
            {
                return levelObjectDataLoader;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds the serializer.
    /// </summary>
    /// <param name="levelObjectDataLoader">The level object data loader.</param>
    public void AddSerializer( ILevelObjectDataLoader levelObjectDataLoader )
    {
        LevelObjectDataLoaders.Add( levelObjectDataLoader );
    }
}
