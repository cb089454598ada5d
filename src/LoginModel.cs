/// <summary>
/// Two login flags: whether the player is logged in and whether the login timed out.
/// </summary>
public class LoginModel
{
    public bool IsLogin { get; set; }
    public bool IsTimeOut { get; set; }
}
