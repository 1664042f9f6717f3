/*
 * Construction site shared among characters by cells: cells can be registered to a character and
 * released, engaged by a character and disengaged, and queried for registrants, engagement and
 * free space. It also gives the construction direction at a position and its construction cell
 * graphs.
 */
using UnityEngine;
public interface IConstructionYard : IWorkTarget, IStructure, IDestroyable, IDestroyed
{
    bool IsAvailableForConstruction { get; }
    bool HasFreeCells();
    bool IsCellRegistered(Cell cell);
    void RegisterCell(Cell cell, ICharacter character);
    void ReleaseCell(Cell cell);
    ICharacter GetRegisteringCharacter(Cell cell);
    ICharacter[] GetRegisteringCharacters(bool excludeEngaged);
    bool IsFullyEngaged();
    bool IsCellEngaged(Cell cell);
    void EngageCell(ICharacter character, Cell cell);
    void DisengageCell(Cell cell);
    Vector3 GetConstructingDirectionAt(Vector3 position);
    CellsGraphs GetConstructionCells();
}
