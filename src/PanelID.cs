/// <summary>
/// Identifiers for every UI panel; the nav bar, its buttons and the scroller switch screens by
/// these values.
/// </summary>
public enum PanelID
{
    MainMenu,
    Game,
    Pause,
    CharacterSelect,
    Settings,
    Credits,
    FishTank,
    EOR,
    Shop,
    HatchScreen,
    Egg,
    Currency,
    Feeding,
    UnlockFish,
    RateMe,
    Popups,
    FTUE,
    MainNav
}
