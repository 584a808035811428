/// <summary>
/// Three panel states, numbered 0 to 2 in declaration order.
/// </summary>
public enum PANEL_STATE
{
    NORMAL,
    PURCHASED,
    APPLYIED,
}
