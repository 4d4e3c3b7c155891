/// <summary>
/// The screen the game is on: main menu, start of round, in play, end of round or character
/// select.
/// </summary>
public enum GameStates
{
    MAIN_MENU,
    SOR,
    PLAYING,
    EOR,
    CHARSELECT
}
