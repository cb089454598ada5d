using System;

public static class TimeUtil
{
    /// <summary>
    /// Unix time: seconds, or milliseconds when bflag is false.
    /// </summary>
    public static long GetTimeStamp(bool bflag = true)
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return bflag ? (long)ts.TotalSeconds : (long)ts.TotalMilliseconds;
    }

    /// <summary>
    /// mm:ss, or hh:mm:ss from an hour up.
    /// </summary>
    public static string GetSecondStrings(long seconds)
    {
        long h = seconds / 3600;
        long m = seconds % 3600 / 60;
        long s = seconds % 60;
        if (h > 0)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
        }
        return string.Format("{0:D2}:{1:D2}", m, s);
    }
}
