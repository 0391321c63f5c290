using System;

public static class TimeUtils
{
    // Unix time in seconds.
    public static long GetCurrentUTSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
