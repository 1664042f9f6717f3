using System;
using UnityEngine;

public interface IConstructionYard : IWorkTarget, IStructure
{
    bool IsAvailableForConstruction { get; }
    /// <summary>
    /// This value used for engaging only. Cell CAN be registered and NOT engaged
    /// </summary>
    /// <returns>Can a cell can be registered or not</returns>
    bool HasFreeCells();
    
    /// <returns>Is cell registered on construction yard</returns>
    bool IsCellRegistered(Cell cell);

    /// <summary>
    /// Registers cell. If is not possible to register (i.e. there is no free cells) cell - throw error
    /// I.e. it needs to be called after HasFreeCells() == true is checked
    /// </summary>
    /// <param name="cell">Cell to register</param>
    void RegisterCell(Cell cell, ICharacter character);

    /// <summary>
    /// Releases <paramref name="cell"/>.
    /// </summary>
    /// <param name="cell">Cell to release</param>
    void ReleaseCell(Cell cell);
    /// <summary>
    /// Gets character, that have registered current cell
    /// </summary>
    /// <param name="cell">Cell to check</param>
    /// <returns>Character, that have registered current cell. Returns null if no one</returns>
    ICharacter GetRegisteringCharacter(Cell cell);
    /// <summary>
    /// Gets array of characters, that have registered cells
    /// </summary>
    /// <returns>Array of characters</returns>
    ICharacter[] GetRegisteringCharacters(bool excludeEngaged);

    /// <summary>
    /// Engaging marks a registered cell as occupied by a builder; a cell can be engaged by only one
    /// character at a time.
    /// </summary>
    bool IsCellEngaged(Cell cell);
    void EngageCell(ICharacter character, Cell cell);
    /// <summary>
    /// Disengages cell
    /// </summary>
    /// <param name="cell">Cell to disengage</param>
    void DisengageCell(Cell cell);
    /// <summary>
    /// Gives the horizontal direction a builder at this position should face while working.
    /// </summary>
    Vector3 GetConstructingDirectionAt(Vector3 position);
    bool IsFullyEngaged();

    CellsGraphs GetConstructionCells();

    /// <summary>
    /// Returns whether the target still needs work after these seconds are added.
    /// </summary>
    bool AddWorkSeconds(float seconds);
}
