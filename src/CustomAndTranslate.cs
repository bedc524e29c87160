/// <summary>
/// Texts of the language table loaded in SettingsGlob.TextTable, whose keys are lower case.
/// </summary>
public static class CustomAndTranslate
{
    /// <summary>
    /// An unknown key gives the key back.
    /// </summary>
    public static string Traduire(string cle)
    {
        string cleMinuscule = cle.ToLower();
        if (SettingsGlob.Instance.TextTable.Contains(cleMinuscule))
        {
            return (string)SettingsGlob.Instance.TextTable[cleMinuscule];
        }
        return cle;
    }
}
