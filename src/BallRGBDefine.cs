/// <summary>
/// BallRGB table row: a ball colour band, components 0-255.
/// </summary>
public class BallRGBDefine
{
    public int ID;
    public int R;
    public int G;
    public int B;
}
