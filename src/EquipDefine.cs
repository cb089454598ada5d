/// <summary>
/// Equip table row: type 1 income card (IDs 1-10), type 2 discount card (IDs 11-20); goldNum in
/// units of 10000 gold.
/// </summary>
public class EquipDefine
{
    public int ID;
    public int type;
    public int lv;
    public double effect;
    public string content;
    public double goldNum;
}
