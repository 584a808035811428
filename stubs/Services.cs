// Stand-ins for the phone's services: the store (CBilling, answers unpaid), ads (CAdManager, no ad
// can be shown), analytics (CAnalyticsManager, prints events), notifications (CLocalNotification)
// and game services' achievements (CAchievementManager). None reaches a server.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void OnRequestComplete(bool bResult);
public delegate void OnPurchaseComplete(string strProductId, bool bResult);

public class CBilling
{
    static CBilling g_Instance = null;
    public static CBilling Instance { get { if (g_Instance == null) g_Instance = new CBilling(); return g_Instance; } }

    readonly HashSet<string> m_setPaid = new HashSet<string>();

    // The store can't be reached: no product list, no prices (the buttons show "---").
    public void RequestForBillingProducts(OnRequestComplete callback) { callback(false); }
    public string GetPriceString(string strProductId) { return string.Empty; }

    public void Purchase(string strProductId, OnPurchaseComplete callback)
    {
        Debug.Log("[store] purchase " + strProductId);
        callback(strProductId, m_setPaid.Contains(strProductId));
    }

    public void RestorePurchase(OnPurchaseComplete callback)
    {
        Debug.Log("[store] restore purchases");
        foreach (string strProductId in new List<string>(m_setPaid)) callback(strProductId, true);
    }

    // For tests only: the store answers this product as paid.
    internal void SetPaidForTest(string strProductId) { m_setPaid.Add(strProductId); }
}

public class CAdManager
{
    public enum AD_TYPE { VIDEO_AD }

    static CAdManager g_Instance = null;
    public static CAdManager Instance { get { if (g_Instance == null) g_Instance = new CAdManager(); return g_Instance; } }

    bool m_bEndShowAd = true;
    bool m_bSkipAd = true;
    bool m_bWatchForTest;

    public void Initialize() { }

    // No ad can be shown here: it ends at once as not watched.
    public IEnumerator ProcessAd(AD_TYPE adType)
    {
        Debug.Log("[ads] " + adType + " requested, none can be shown");
        m_bEndShowAd = false;
        yield return null;
        m_bSkipAd = !m_bWatchForTest;
        m_bEndShowAd = true;
    }

    public bool IsEndShowAd() { return m_bEndShowAd; }
    public bool IsSkipAd() { return m_bSkipAd; }

    // For tests only: the next ads count as watched.
    internal void SetWatchedForTest(bool bWatched) { m_bWatchForTest = bWatched; }
}

public class CAnalyticsManager : MonoBehaviour
{
    public const string adImpressions = "adImpressions";
    public const string receiveCoins = "receiveCoins";
    public const string review = "review";
    public const string etc = "etc";
    public const string share = "share";
    public const string spendCoins = "spendCoins";
    public const string purchase = "purchase";
    public const string playStep = "playStep";
    public const string gameService = "gameService";

    public void SetSingleEventData(string strEvent, string strName, int nValue)
    {
        Debug.Log("[analytics] " + strEvent + " " + strName + " " + nValue);
    }
}

public class CLocalNotification
{
    static CLocalNotification g_Instance = null;
    public static CLocalNotification Instance { get { if (g_Instance == null) g_Instance = new CLocalNotification(); return g_Instance; } }

    bool m_bScheduled;

    public bool IsNotificationOn { get { return PlayerPrefs.GetInt("NotificationOn", 1) == 1; } }

    public void NotificationOnOff(bool bOn)
    {
        PlayerPrefs.SetInt("NotificationOn", bOn ? 1 : 0);
        if (!bOn) ClearNotificationOnly();
    }

    // The come-back reminder is scheduled only while the option is on.
    public void CreateNotification()
    {
        if (!IsNotificationOn) return;
        m_bScheduled = true;
        Debug.Log("[notification] come-back reminder scheduled");
    }

    public void ClearNotificationOnly()
    {
        if (!m_bScheduled) return;
        m_bScheduled = false;
        Debug.Log("[notification] scheduled reminder cleared");
    }
}

public class CAchievementManager
{
    static CAchievementManager g_Instance = null;
    public static CAchievementManager Instance { get { if (g_Instance == null) g_Instance = new CAchievementManager(); return g_Instance; } }

    public void InitListAchievementInfos() { Debug.Log("[game services] achievements listed"); }
}
