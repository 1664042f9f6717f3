/*
 * Announces that an IStructure received an upgrade. The constructor throws ArgumentNullException
 * for a null structure, so every instance refers to a real structure.
 */
using System;

/// <summary>
/// Сообщение о том что структура получила улучшение
/// </summary>
public class StructureUpgradedMessage 
{
    #region Fields


    #endregion Fields

    #region Properties

    #region Structure
    public IStructure Structure { get; protected set; }
    #endregion Structure

    #endregion Properties


    #region Constructors

    #region StructureUpgradedMessage
    public StructureUpgradedMessage(IStructure structure)
    {
        if(structure == null)
        {
            // No parameter name is passed, unlike the sibling messages that name the argument.
            throw new ArgumentNullException();
        }
        Structure = structure;
    }
    #endregion StructureUpgradedMessage

    #endregion Constructors

}
