/// <summary>
/// Car table row: plane level ID's first and second buy price and its fighter stats.
/// </summary>
public class CarDefine
{
    public int ID;
    public double firstPrice;
    public double secondPrice;
    public int shootSpeed;
    public int firepower;
}
