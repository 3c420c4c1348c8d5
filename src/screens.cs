/// <summary>
/// Screen identifiers; menu is zero, the default value.
/// </summary>
public enum Screens
{
    menu, choose, game
}
