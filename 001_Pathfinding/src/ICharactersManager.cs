/*
 * Character registry offering a read-only view of all characters, a predicate-filtered List, and
 * observable counts of Mims, workers and guardians.
 */
using System.Collections.Generic;
public interface ICharactersManager
{
    System.Collections.ObjectModel.ReadOnlyCollection<ICharacter> GetCharactersCollection();
    List<ICharacter> GetCharacters(System.Predicate<ICharacter> predicate);
    IValueObject<int> MimsCount { get; }
    IValueObject<int> MimsWorkersCount { get; }
    IValueObject<int> MimsGuardiansCount { get; }

}
