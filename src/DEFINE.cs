namespace DEFINE
{
    /// <summary>
    /// Index into UserInfo.AttributeLvInfo.
    /// </summary>
    public enum AttributeType
    {
        ShootSpeed = 0,
        Firepower = 1,
        Gold = 2,
    }
}
