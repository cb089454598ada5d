namespace GUIDE
{
    /// <summary>
    /// The steps of the merge board's tutorial guide; the values are compared with plain step numbers.
    /// </summary>
    public enum MergeGuideStep
    {
        Step_0 = 0,
        Step_1 = 1,
        Step_2 = 2,
        Step_3 = 3,
        Step_4 = 4,
        Step_5 = 5,
        Step_6 = 6,
    }
}
