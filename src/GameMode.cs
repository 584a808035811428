/// <summary>
/// Normal play rewards shuffles; TurnLimit play counts turns and rewards turns ("CRAIN") instead.
/// </summary>
public enum GameMode
{
    Normal,
    TurnLimit,
}
