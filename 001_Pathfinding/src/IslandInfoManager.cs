using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Manages island info.
/// </summary>
public class IslandInfoManager : IIslandInfoManager
{
    /// <summary>
    /// Keeps arrival data for enemy characters; duplicates are allowed and each one produces its
    /// own bar range.
    /// </summary>
    List<ICharacterArrivalData> enemyCharactersArrivalData = new List<ICharacterArrivalData>();

    public IslandInfoManager()
    {

    }

    public void AddEnemyCharacterArrivalData( ICharacterArrivalData characterArrivalData )
    {
        enemyCharactersArrivalData.Add( characterArrivalData );
    }

    /// <summary>
    /// In cases where the character isn't in the list, the characterArrivalData isn't removed
    /// </summary>
    /// <param name="characterArrivalData"></param>
    /// <returns>Whether the remove operation was successful</returns>
    public bool RemoveEnemyCharacterArrivalData( ICharacterArrivalData characterArrivalData )
    {
        // Removes only the first matching entry.
        return enemyCharactersArrivalData.Remove( characterArrivalData );
    }

    /// <summary>
    /// Create and returns a snapshot of the current island window data
    /// </summary>
    public IIslandInfoWindowData GetIslandInfoWindowData()
    {
        List<IslandInfoWindowData_AnimalRange> predatorArrivalData = new List<IslandInfoWindowData_AnimalRange>();
        List<IslandInfoWindowData_AnimalRange> pestArrivalData = new List<IslandInfoWindowData_AnimalRange>();

        // If the maximum smell is 0, the divisions below give infinity or NaN.
        float maxAnimalSmell = GameRoot.Instance.SmellManager.MaxAnimalsSmellIndicatorValue.Value;
        float maxFruitSmell = GameRoot.Instance.SmellManager.MaxFruitsSmellIndicatorValue.Value;
       
        foreach ( ICharacterArrivalData characterArrivalData in enemyCharactersArrivalData )
        {
            if ( characterArrivalData.IsPest )
            {
                // Example: min 20, max 60, max smell 80 gives start 0.25 and length 0.5. With max
                // 100 the range would end at 1.25, so the length is trimmed to 0.75.
                float relativeStart = characterArrivalData.MinArrivalSmell / maxFruitSmell;
                float relativeLength = ( characterArrivalData.MaxArrivalSmell - characterArrivalData.MinArrivalSmell ) / maxFruitSmell;
                
                // Verify that we don't go past the end of the bar indication
                if ( relativeStart + relativeLength > 1 )
                {
                    relativeLength = 1 - relativeStart;
                    if ( relativeLength < 0 )
                    {
                        relativeLength = 0; // If it's still negative, then min = max that is over the bar indication - in this case we want 0 length
                    }
                }

                IslandInfoWindowData_AnimalRange characterArrivalRange = new IslandInfoWindowData_AnimalRange( characterArrivalData.CharacterType,
                                                                                                                 relativeStart,
                                                                                                                 relativeLength );
                pestArrivalData.Add( characterArrivalRange );
            }
            // This is not an else-if: a character that is both a pest and a predator appears in
            // both lists, each scaled against its own maximum.
            if ( characterArrivalData.IsPredator )
            {
                float relativeStart = characterArrivalData.MinArrivalSmell / maxAnimalSmell;
                float relativeLength = ( characterArrivalData.MaxArrivalSmell - characterArrivalData.MinArrivalSmell ) / maxAnimalSmell;

                // Verify that we don't go past the end of the bar indication
                if ( relativeStart + relativeLength > 1 )
                {
                    relativeLength = 1 - relativeStart;
                    if ( relativeLength < 0 )
                    {
                        relativeLength = 0; // If it's still negative, then min = max that is over the bar indication - in this case we want 0 length
                    }
                }

                IslandInfoWindowData_AnimalRange characterArrivalRange = new IslandInfoWindowData_AnimalRange( characterArrivalData.CharacterType,
                                                                                                               relativeStart,
                                                                                                               relativeLength );
                predatorArrivalData.Add( characterArrivalRange );
            }
        }

        // Calculate wind strength in terms of window: normally it should be Clamp( ( CurrentWindSpeed - Min ) / ( Max - Min ), 0.0, 1.0 ), but we bypass that
        // basically expecting that Current = (Max + Min) / 2
        float windStrength = ( GameRoot.Instance.EnvironmentManager.MinWindSpeed + GameRoot.Instance.EnvironmentManager.MaxWindSpeed ) * 0.5f;

        // The window receives the midpoint of Min and Max as the wind strength, not the current
        // wind speed.
        return new IslandInfoWindowData( windStrength,
                                         predatorArrivalData,
                                         pestArrivalData );
    }
}
