/// <summary>
/// Game phases, with standby numbered 0 and the others following in order.
/// </summary>
public enum GameState
{
    GAME_STANDBY = 0,
    GAME_GAMING,
    GAME_OVER,
    GAME_COMPLETE,
}
