using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Построечный приямок.
/// </summary>
public class DelegatedConstructionYard : Structure, IConstructionYard
{
    /// <summary>
    /// Список вызванных для строительства персонажей.
    /// </summary>
    private List<KeyValuePair<ICharacter, Cell>> engagedCells = new List<KeyValuePair<ICharacter, Cell>>();

    /// <summary>
    /// Construction yard object inner constructor.
    /// </summary>
    /// <param name="gameObject">Unity 3D game object.</param>
    /// <param name="orientation">Structure orientation.</param>
    /// <param name="prebuildData">Structure prebuild data.</param>
    public DelegatedConstructionYard(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
        : base(gameObject, orientation, prebuildData)
    {
        // Both collections start empty; RegisterCell keeps them in step, so each registered cell
        // has exactly one registering character.
        RegisteredCells = new List<Cell>();
        RegisteringCharacters = new Dictionary<Cell, ICharacter>();
    }

    /// <summary>
    /// Делегат для реализации AddWorkSeconds.
    /// </summary>
    public Func<float, bool> AddWorkSecondsDelegate { get; set; }

    /// <summary>
    /// Делегат для реализации IsAvailableForConstruction.
    /// </summary>
    public Func<bool> IsAvailableForConstructionDelegate { get; set; }

    /// <summary>
    /// Делегат для реализации HasFreeCells.
    /// </summary>
    public Func<bool> HasFreeCellsDelegate { get; set; }

    /// <summary>
    /// Делегат для реализации GetConstructingDirectionAt.
    /// </summary>
    public Func<Vector3, Vector3> GetConstructingDirectionAtDelegate { get; set; }

    /// <summary>
    /// Делегат для реализации GetConstructionCells.
    /// </summary>
    public Func<CellsGraphs> GetConstructionCellsDelegate { get; set; }

    /// <summary>
    /// Список занятых ячеек.
    /// </summary>
    public List<Cell> RegisteredCells { get; protected set; }

    /// <summary>
    /// Словарь регистрировавщих ячейки персонажей.
    /// </summary>
    private Dictionary<Cell, ICharacter> RegisteringCharacters { get; set; }

    /// <summary>
    /// Устанавливает нужный IOrdersMenuModelProvider.
    /// </summary>
    /// <param name="ordersMenuModelProvider"></param>
    public void SetOrdersMenuModelProvider(IOrdersMenuModelProvider ordersMenuModelProvider)
    {
        OrdersMenuModelProvider = ordersMenuModelProvider;
    }

    #region IConstructionYard

    /// <summary>
    /// Свойство доступности здания для работы над строительством.
    /// </summary>
    public bool IsAvailableForConstruction
    {
        get
        {
            // With no delegate set the yard is always open for construction work.
            if (IsAvailableForConstructionDelegate != null)
            {
                return IsAvailableForConstructionDelegate();
            }

            return true;
        }
    }

    /// <summary>
    /// Метод увеличения времени работы над зданием.
    /// </summary>
    /// <param name="seconds">Добавляемое время.</param>
    /// <returns></returns>
    public bool AddWorkSeconds(float seconds)
    {
        // With no delegate set, added work is ignored and false is returned.
        if (AddWorkSecondsDelegate != null)
        {
            return AddWorkSecondsDelegate(seconds);
        }

        return false;
    }

    /// <summary>
    /// Проверяет наличие свободных мест строительства.
    /// </summary>
    /// <returns></returns>
    public bool HasFreeCells()
    {
        // With no delegate set the yard reports no free cells, so nobody can sign up.
        if (HasFreeCellsDelegate != null)
        {
            return HasFreeCellsDelegate();
        }

        return false;
    }

    /// <summary>
    /// Проверяет занята ли данная ячейка.
    /// </summary>
    /// <param name="cell">Ячейка.</param>
    /// <returns></returns>
    public bool IsCellRegistered(Cell cell)
    {
        return RegisteredCells.Contains(cell);
    }

    /// <summary>
    /// Регистрирует ячейку.
    /// </summary>
    /// <param name="cell">Регистрируемая ячейка.</param>
    /// <param name="character">Регистрируемый персонаж.</param>
    public void RegisterCell(Cell cell, ICharacter character)
    {
        // A second registration of the same cell throws GameException, so the list and dictionary
        // never get out of step.
        if (IsCellRegistered(cell))
        {
            throw new GameException("Cell already registered");
        }

        RegisteredCells.Add(cell);
        RegisteringCharacters.Add(cell, character);
    }

    /// <summary>
    /// Освобождает ячейку.
    /// </summary>
    /// <param name="cell">Освобождаемая ячейка.</param>
    public void ReleaseCell(Cell cell)
    {
        // Releasing a cell that was never registered does nothing. Any engagement on the cell is
        // not cleared here; DisengageCell must be called separately.
        RegisteredCells.Remove(cell);
        RegisteringCharacters.Remove(cell);
    }

    /// <summary>
    /// Возвращает регистратова ячейки.
    /// </summary>
    /// <param name="cell">Ячейка регистратора.</param>
    /// <returns></returns>
    public ICharacter GetRegisteringCharacter(Cell cell)
    {
        ICharacter registeringCharacter;
        if (RegisteringCharacters.TryGetValue(cell, out registeringCharacter))
        {
            return registeringCharacter;
        }

        return null;
    }

    /// <summary>
    /// Возвращает регистраторов.
    /// </summary>
    /// <param name="excludeEngaged">Исключать вызванных.</param>
    /// <returns></returns>
    public ICharacter[] GetRegisteringCharacters(bool excludeEngaged)
    {
        // The array is sized for every registrant and, when excluding engaged ones, trimmed to
        // the entries that pass the filter.
        ICharacter[] characters = new ICharacter[RegisteringCharacters.Count];
        if (excludeEngaged)
        {
            int index = 0;
            foreach (KeyValuePair<Cell, ICharacter> registeredCharacterPair in RegisteringCharacters)
            {
                // engagedCells holds (character, cell) pairs, so the dictionary entry is flipped
                // to match. Both the character and the cell must be equal for it to count as
                // engaged.
                KeyValuePair<ICharacter, Cell> registeringCharacterPair = new KeyValuePair<ICharacter, Cell>(registeredCharacterPair.Value, registeredCharacterPair.Key);
                if (engagedCells.Contains(registeringCharacterPair) == false)
                {
                    characters[index] = registeredCharacterPair.Value;
                    index++;
                }
            }

            Array.Resize(ref characters, index);
        }
        else
        {
            RegisteringCharacters.Values.CopyTo(characters, 0);
        }

        return characters;
    }

    /// <summary>
    /// Проверяет занята ли данная ячейка.
    /// </summary>
    /// <param name="cell">Ячейка.</param>
    /// <returns></returns>
    public bool IsCellEngaged(Cell cell)
    {
        // A cell counts as engaged whatever character holds it.
        int index = engagedCells.FindIndex(x => x.Value == cell);
        return index >= 0;
    }

    /// <summary>
    /// Занимает ячейку под вызванным персонажем.
    /// </summary>
    /// <param name="cell">Ячейка.</param>
    public void EngageCell(ICharacter character, Cell cell)
    {
        // Only one character may be engaged per cell; a second call throws GameException.
        if (IsCellEngaged(cell))
        {
            throw new GameException("Cell already engaged");
        }

        engagedCells.Add(new KeyValuePair<ICharacter, Cell>(character, cell));
    }

    /// <summary>
    /// Освобождает вызванную ячейку под вызванным персонажем.
    /// </summary>
    /// <param name="cell">Ячейка.</param>
    public void DisengageCell(Cell cell)
    {
        engagedCells.RemoveAll(x => x.Value == cell);
    }

    /// <summary>
    /// Проверяет занятость всех ячеек и вызванность персонажей в них.
    /// </summary>
    /// <returns></returns>
    public bool IsFullyEngaged()
    {
        // Fully engaged means no free cells are left and every registered cell has a called
        // character.
        return !HasFreeCells() && engagedCells.Count == RegisteredCells.Count;
    }

    /// <summary>
    /// Возврашает направление строительства в данной координате вызванным персонажем.
    /// </summary>
    /// <param name="position">Позиция в координатах сетки.</param>
    /// <returns></returns>
    public Vector3 GetConstructingDirectionAt(Vector3 position)
    {
        if (GetConstructingDirectionAtDelegate != null)
        {
            return GetConstructingDirectionAtDelegate(position);
        }

        // The default direction points from the given position toward the structure, flattened
        // onto the ground plane. If the two points coincide it is the zero vector.
        return Vector3.Scale(new Vector3(1f, 0f, 1f), Position - position).normalized;
    }

    /// <summary>
    /// Возвращает сетку ячеек, требуемую для постройки.
    /// </summary>
    /// <returns></returns>
    public CellsGraphs GetConstructionCells()
    {
        // With no delegate set, the cells around the placement mask are used.
        if (GetConstructionCellsDelegate == null)
        {
            return CellsAroundPlacementMaskGraph;
        }

        return GetConstructionCellsDelegate();
    }

    #endregion
}
