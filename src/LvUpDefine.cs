/// <summary>
/// LvUp table row: gold price of fighter attribute level ID.
/// </summary>
public class LvUpDefine
{
    public int ID;
    public int gold;
}
