/// <summary>
/// Game event kinds; only a login event is defined.
/// </summary>
public enum GAME_EVENT_TYPE
{
    GAME_LOGIN,
}
