/// <summary>
/// Task table row: type 1 collection, 2 daily ads, 3 daily merges; condition "type-x-count".
/// </summary>
public class TaskDefine
{
    public int ID;
    public int type;
    public string content;
    public string condition;
    public int reward;
}
