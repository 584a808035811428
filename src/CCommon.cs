/*
 * Converts the local clock into compact integer timestamps and picks a store link by edition; one
 * lazily created instance is shared through Instance.
 */
using UnityEngine;
using System;

public class CCommon
{
    private static CCommon g_Instance = null;
    public static CCommon Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = new CCommon();
            }
            return g_Instance;
        }
    }

    /// <summary>
    /// Counts minutes from a two-digit year, treating every year as 365 days; DayOfYear starts at
    /// 1, so a year's first minute already includes 1440.
    /// </summary>
    public int GetShortCurrentTime()
    {
        return (DateTime.Now.Year % 100) * 60 * 24 * 365 + DateTime.Now.DayOfYear * 60 * 24 + DateTime.Now.Hour * 60 + DateTime.Now.Minute;
    }

    public long GetCurrentTime()
    {
        return ((DateTime.Now.Year % 100) * 60 * 24 * 365 + DateTime.Now.DayOfYear * 60 * 24 + DateTime.Now.Hour * 60 + DateTime.Now.Minute) * 60 + DateTime.Now.Second;
    }

    /// <summary>
    /// Returns the paid or free listing link depending on the flag.
    /// </summary>
    public string GetAppDownloadUrl(bool bPaidVersion)
    {
        if (bPaidVersion)
        {
            return "market://details?id=com.ralritor.mltpremium";
        }
        else
        {
            return "market://details?id=com.ralritor.mlt";
        }
    }
}
