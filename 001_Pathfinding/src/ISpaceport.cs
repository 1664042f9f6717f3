/// <summary>
/// Structure that docks a transporter and stores characters.
/// </summary>
public interface ISpaceport : IStructure 
{
    IValueObject<bool> IsDocked { get; }
    ConsciousCollection<ICharacter> StoredCharacters { get; set;}

    ITransporter Transporter { get; }
}
