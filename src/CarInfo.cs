/// <summary>
/// A saved plane: its id, parking slot, level and upgrade price.
/// </summary>
public class CarInfo
{
    public int Id;
    public int parkId;
    public int Lv;
    public double price;
}
