/// <summary>
/// Build switches and PlayerPrefs key names shared by the scenes.
/// </summary>
public class CTypeDef : CSingleton<CTypeDef>
{
    public enum BonusType
    {
        None,
        Field,
        Shuffle,
        Coin,
    }

    public bool m_bUseCoin = true;
    public bool m_bUseNewTutorial = true;
    public bool m_bUseLevelJumpItem = true;

    // Skips the coin check when buying themes and decorations; off in every build.
    public bool m_bTestFreeBuyTheme = false;

    // One free item a day, in seconds.
    public int m_nFreeItemTerm = 60 * 60 * 24;

    public string m_strThemeNewSave = "ThemeNewChecked";
    public string m_strDecoNewSave = "DecoNewChecked";
}
