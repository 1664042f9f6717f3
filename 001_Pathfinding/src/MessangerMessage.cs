/// <summary>
/// Message identifiers for a messenger. They cover creation notices for grids, cursors, managers
/// and characters; terrain cursor changes and actions; the structure lifecycle; selection and
/// orders menu changes; spell casting area controls; smell, fruit, gem and rock appearances; HUD,
/// tutorial and cover states; transporter takeoff and landing; character health, exhaustion, growth
/// and death; and the end of the game. Values are implicit from zero in declaration order, so
/// inserting a member shifts every later value.
/// </summary>
public enum MessangerMessage
{
    GridCreated,
    PlacementGridCreated,
    MovementGridCreated,
    GridSystemCreated,
    CursorsManagerCreated,
    StructureSelectorCreated,
    TerrainCursorObserverCreated,

    TerrainCellChanged,
    TerrainPointChanged,
    PerformAction,
    CancelAction,

    CurrentStructureChanged,

    StructureAdded,
    StructureRemoved,
    StructureDestroyed,
    StructureUpgraded,

    OrdersMenuModelProviderChanged,
    SelectedObjectChanged,

    FruitAppeared,
    ObjectPlacementAreaSetState,
    CommandBorderSetState,
    RotatePrebuildStructure,
    TargetedCellIndicatorState,

    SpellCastingAreaSetState,
    SpellCastingAreaSetRange,

    NotificationCenterCreated,

    AnimalSmellAppeared,
    FruitSmellAppeared,

    CreateCharacter,
    CharacterCreated,
    CharacterDestroyed,

    SetHUDState,


    UpgradeCompleted,

    DialogBoxManagerCreated,
    InfoWindowManagerCreated,

    SetTutorialIndicatorTarget,

    PerformSecondaryAction,
    SetCurrentPSIUssage,

    SetTutorialSelectionIndicatorTarget,

    TransporterTakeoff,
    TransporterLanding,

    SpellCasted,

    GameEnded,

    SetSpellCoverState,

    SpaceportStoredCargoChanged,

    SpellCastingAreaSetValidity,

    ObjectivesWindowManagerCreated,
    IslandInfoWindowManagerCreated,

    CharacterDies,

    SetStructureCoverState,
    SetButtonCoverState,

    ReplenishSpellReceived,

    SpawnMovementTargetIndicator,

    CharacterIsHealthyChanged,
    CharacterIsExhaustedChanged,

    NamedConditionCompleted,

    GemAppeared,

    SpellCastingAreaSetProgress,
    SpellCastingAreaSetIsManaSufficient,

    CharactersDropObjectManagerCreated,
    RockAppeared,
    CharacterGrowthChanged,
}
