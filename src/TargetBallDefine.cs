/// <summary>
/// TargetBall table row: the target ball count of fighter level lv.
/// </summary>
public class TargetBallDefine
{
    public int ID;
    public int lv;
    public int num;
}
