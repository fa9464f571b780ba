/*
 * Keeps a millisecond offset so that timestamps follow a synced clock. Setting timestamp stores
 * the difference from local ticks, and the getters and ToTimestamp add that difference back.
 */
using System;
using UnityEngine;


public class Timef
{
    public static long timeSyncPrefix = -62135629200000L;

    /** 
	 * Seconds
	 */
    public static DateTime ToDateTime(double timestamp)
    {
        // Negative seconds are clamped to the 1970 base date.
        timestamp = timestamp >= 0 ? timestamp : 0;
        return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestamp);
    }

    public static DateTime time
    {
        get
        {
            return Timef.ToDateTime((System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + Timef.timeSyncPrefix)/1000d);
        }
    }

    public static long timestamp
    {
        get
        {
            return System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + timeSyncPrefix;
        }
        set
        {
            // For example, if local ticks/10000 is 1000 and value is 1500, the prefix becomes 500,
            // so later reads run 500 ms ahead of local time.
            timeSyncPrefix = -System.DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond + value;
        }
    }

    public static long ToTimestamp(DateTime time)
    {
        return time.Ticks/TimeSpan.TicksPerMillisecond + timeSyncPrefix;
    }

}
