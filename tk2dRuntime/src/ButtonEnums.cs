/// <summary>
/// Lists the messages a button can send, the visual states of a button, and the system screens or
/// modes that can be selected.
/// </summary>
public enum ButtonMessage
{
    None,
    BackToMenu,
    MenuStartGame,
    LoginPlayer,
    ReadProfil,
    ReadComponents,
    WriteAnchorPoints,
    ReadAnchorPointConnections,
    MenuStartEditor,
    MenuStartPrototype,
    SelectWeapon
}

public enum ButtonState
{
    normal,
    hover,
    active,
    end
}

public enum SystemOption
{
    None,
    Mainmenu,
    Options,
    Credits,
    Game,
    Titelscreen,
    Editor,
    Lists,
    HeadQuarter,
    LaborWorkshop,
    Quests,
    Map,
    MatchOverview,
    Shop,
    Prototype
}
