using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bonus airplane of the main screen ("Prefabs/AirPlainCoinBonus"). It flies across the screen,
/// again and again while repeating, with a tail button that asks the main manager for the bonus.
/// </summary>
public class CAirPlainCoinBonus : MonoBehaviour
{
    public Image m_uiImgAirPlain;
    public Button m_uiBtnTail;

    private CMainManager m_clsMainManager;
    private bool m_bAdCoin;
    private bool m_bRepeat;

    void Awake()
    {
        m_uiBtnTail.onClick.AddListener(OnClicked_Tail);
    }

    public void SetCoinBonus(bool bAdCoin, CMainManager clsMainManager)
    {
        m_bAdCoin = bAdCoin;
        m_clsMainManager = clsMainManager;

        // Same art as the game over dialog's hint: 01 for the free bonus, 02 for the ad bonus.
        if (bAdCoin)
            m_uiImgAirPlain.sprite = Resources.Load("UI/AD_airplane_02", typeof(Sprite)) as Sprite;
        else
            m_uiImgAirPlain.sprite = Resources.Load("UI/AD_airplane_01", typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// Crosses from the left edge to the right in 8 s after fDelay; while repeating, it comes again
    /// 5 s after each crossing.
    /// </summary>
    public void ActionMoveCoinBonus(float fDelay, bool bRepeat, bool bShowTail)
    {
        m_bRepeat = bRepeat;
        ShowTailButton(bShowTail);

        LeanTween.cancel(gameObject);
        transform.localPosition = new Vector3(-900f, 600f, 0f);
        LeanTween.moveLocalX(gameObject, 900f, 8f).setDelay(fDelay).setOnComplete(OnMoveFinished);
    }

    void OnMoveFinished()
    {
        if (m_bRepeat)
        {
            ActionMoveCoinBonus(5f, true, m_uiBtnTail.gameObject.activeSelf);
        }
    }

    public bool IsAdCoin()
    {
        return m_bAdCoin;
    }

    public void ShowTailButton(bool bShow)
    {
        m_uiBtnTail.gameObject.SetActive(bShow);
    }

    public void StopRepeatMoveCoinBonus()
    {
        m_bRepeat = false;
    }

    void OnClicked_Tail()
    {
        m_clsMainManager.OnClickedBonusCoinButton();
    }
}
