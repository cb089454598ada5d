/*
 * Keeps the balls now in play by id, along with two tables read from JSON: ball colours by ID and
 * target balls by lv. Each Load method returns at once if its table already has entries, and a
 * repeated key in the JSON throws ArgumentException from Dictionary.Add. Clear empties only the
 * balls in play; the tables stay.
 */
using System.Collections.Generic;

public class BallControl : ControlsBase<BallControl>
{
    public int m_BallIndex = 0;
    public Dictionary<int, Ball> m_dictBallObj = new Dictionary<int, Ball>();
    public Dictionary<int, BallRGBDefine> m_dictBallRgb = new Dictionary<int, BallRGBDefine>();
    public Dictionary<int, TargetBallDefine> m_dictTargetBall = new Dictionary<int, TargetBallDefine>();

    public BallControl()
    { }

    public void LoadBallRgbDefine()
    {
        if (m_dictBallRgb.Count > 0)
        {
            return;
        }

        List<BallRGBDefine> allConfig = Util.Singleton<ConfigDataManager>.Instance.LoadJson<BallRGBDefine>("BallRGB");
        for (int i = 0; i < allConfig.Count; ++i)
        {
            m_dictBallRgb.Add(allConfig[i].ID, allConfig[i]);
        }
    }

    public void LoadTargetBallDefine()
    {
        if (m_dictTargetBall.Count > 0)
        {
            return;
        }

        List<TargetBallDefine> allConfig = Util.Singleton<ConfigDataManager>.Instance.LoadJson<TargetBallDefine>("TargetBall");
        for (int i = 0; i < allConfig.Count; ++i)
        {
            m_dictTargetBall.Add(allConfig[i].lv, allConfig[i]);
        }
    }

    public void AddBall(int id, Ball ball)
    {
        // A ball added under an id that is already used replaces the old one.
        m_dictBallObj[id] = ball;
    }

    public List<Ball> GetAllBallObj()
    {
        return new List<Ball>(m_dictBallObj.Values);
    }

    public void Clear()
    {
        m_dictBallObj.Clear();
    }
}
