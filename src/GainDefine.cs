/// <summary>
/// CarGain table row: type 1 offline income, 2 speed, 3 exchange rate; carNum planes of carLv
/// buy level lv.
/// </summary>
public class GainDefine
{
    public int ID;
    public int type;
    public int lv;
    public double rate;
    public int carLv;
    public int carNum;
}
