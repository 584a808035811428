using UnityEngine;

/// <summary>
/// Coins and the bonus coins of the main screen's airplane. The count and the times a bonus was
/// collected are kept in PlayerPrefs; times are CCommon's seconds, as CItemManager keeps them.
/// </summary>
public class CCoinManager : CSingleton<CCoinManager>
{
    // The free bonus comes every 4 hours, the ad bonus every hour.
    private const int FREE_BONUS_TERM = 60 * 60 * 4;
    private const int AD_BONUS_TERM = 60 * 60;
    private const int FREE_BONUS_COIN = 30;
    private const int AD_BONUS_COIN = 100;

    private GameObject m_objCoinView;

    public int GetCoin()
    {
        return PlayerPrefs.GetInt("Coin");
    }

    public void AddCoin(int nCoin)
    {
        AddCoin(nCoin, true, false, 0f);
    }

    /// <summary>
    /// bRefreshNow shows the new count at once; bAnimated shows it with the view's pop after
    /// fDelay.
    /// </summary>
    public void AddCoin(int nCoin, bool bRefreshNow, bool bAnimated, float fDelay)
    {
        PlayerPrefs.SetInt("Coin", GetCoin() + nCoin);
        PlayerPrefs.Save();

        if (m_objCoinView == null)
        {
            return;
        }

        if (bRefreshNow)
        {
            m_objCoinView.GetComponent<CCoinView>().RefreshCoinInfo();
        }
        if (bAnimated)
        {
            m_objCoinView.GetComponent<CCoinView>().RefreshCoinInfo(true, fDelay);
        }
    }

    public void SetCoinView(GameObject objCoinView)
    {
        m_objCoinView = objCoinView;
        m_objCoinView.GetComponent<CCoinView>().RefreshCoinInfo();
    }

    public void ActionEarnCoin(Vector3 vecStartPos, int nEarnCoin)
    {
        if (m_objCoinView == null)
        {
            return;
        }
        m_objCoinView.GetComponent<CCoinView>().ActionEarnCoin(vecStartPos, nEarnCoin);
    }

    public bool IsNeedShowBonusCoin(bool bAd)
    {
        int nTerm = bAd ? AD_BONUS_TERM : FREE_BONUS_TERM;
        return CCommon.Instance.GetCurrentTime() >= PlayerPrefs.GetInt(GetBonusTimeKey(bAd)) + nTerm;
    }

    public int GetBonusCoinValue(bool bAd)
    {
        return bAd ? AD_BONUS_COIN : FREE_BONUS_COIN;
    }

    public void CollectedBonusCoin(bool bAd)
    {
        PlayerPrefs.SetInt(GetBonusTimeKey(bAd), (int)CCommon.Instance.GetCurrentTime());
        PlayerPrefs.Save();
    }

    private string GetBonusTimeKey(bool bAd)
    {
        return bAd ? "LastAdBonusCoinTime" : "LastBonusCoinTime";
    }
}
