using System.Collections.Generic;

public class TaskControl : ControlsBase<TaskControl>
{
    public Dictionary<int, TaskDefine> m_dictTaskData = new Dictionary<int, TaskDefine>();

    public TaskControl()
    { }

    public void LoadTaskDefine()
    {
        // Loads only once; rows are added in ID order, as the task view expects.
        if (m_dictTaskData.Count > 0)
        {
            return;
        }

        List<TaskDefine> allConfig = Util.Singleton<ConfigDataManager>.Instance.LoadJson<TaskDefine>("Task");
        allConfig.Sort((a, b) => a.ID.CompareTo(b.ID));
        for (int i = 0; i < allConfig.Count; ++i)
        {
            m_dictTaskData.Add(allConfig[i].ID, allConfig[i]);
        }
    }
}
