/// <summary>
/// The campaign levels, in the order VrLevelMarker.StringToId lists their scenes.
/// </summary>
public enum VrLevelId
{
    ReverseFall,
    CageFight,
    Corridor,
    Dojo,
    AirportControl,
    Test,
    TheBridge2,
    Helipad,
    NewDarkAlley,
    Graveyard,
    Shmup,
    MindwaveTutorial,
    Staircase,
    BreakIn,
    Airplane,
    DesperadosBar,
    OilTank2,
    TheRestaurant,
    TowerTop,
}
