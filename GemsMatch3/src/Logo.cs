/// <summary>
/// The logo shown on the board and in the options dialog. The names are the values settings.ini
/// stores; Enum.Parse reads them back.
/// </summary>
public enum Logo
{
    BG_MELVINIX,
    BG_GIS_CHEM
}
