/// <summary>
/// Names the spaceport menu's GUI elements: load toggles for chickens, jelozaurs, rabbits and
/// sheep, then transporter actions, upgrade levels and cargo counters. Values are implicit from
/// zero, so inserting a member shifts every later value.
/// </summary>
public enum SpaceportMenuGUIModelNames
{
    ChickenLoadOnOff,
    JelozaurLoadOnOff,
    RabbitLoadOnOff,
    SheepLoadOnOff,
    TransporterTakeoff,
    TransporterLoad,
    TransporterRefuel,
    TransporterUnload,
    TransporterUpgradesMenuOpen,
    TransporterCapacityL2,
    TransporterCapacityL3,
    TransporterCapacityL4,
    TransporterSpeedL2,
    TransporterSpeedL3,
    TransporterTankL2,
    TransporterRefuelSpeedUp,
    TransporterCargoBackground,
    TransporterCargoChickensCount,
    TransporterCargoRabbitsCount,
    TransporterCargoJelozaursCount,
    TransporterCargoSheepsCount,
    TransporterCargo,
}
