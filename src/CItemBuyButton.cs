/*
 * Drives one shop tile that shows either a free-claim button or a paid buy button, along with its
 * item count, its price and a countdown until the free claim is ready. SetButtonInfo sets up the
 * tile and stores the id and callback that both buttons report through OnClicked_BuyButton.
 * SetFreeItem is then called repeatedly to update the countdown, and SetButtonDisable greys the
 * tile out.
 */
using UnityEngine;
using UnityEngine.UI;

public class CItemBuyButton : MonoBehaviour
{
    public Image m_uiImgItemIcon;
    public Image m_uiImgFreeIcon;
    public Text m_uiTextItemCount;
    public GameObject m_objFreeButton;
    public GameObject m_objBuyButton;
    public Text m_uiTextFree;
    public Text m_uiTextBuy;

    private int m_nId;
    public delegate void ActionCallback(int nId);
    ActionCallback m_actBuy;

    /// <summary>
    /// Only SetButtonDisable clears this flag; once it is false, SetFreeItem no longer re-enables
    /// the free button or shows its icon.
    /// </summary>
    private bool m_bEnable = true;
    
    private void Start()
    {
        // Both buttons share one handler, and SetButtonInfo decides which of them is visible.
        m_objFreeButton.GetComponent<Button>().onClick.AddListener( OnClicked_BuyButton );
        m_objBuyButton.GetComponent<Button>().onClick.AddListener( OnClicked_BuyButton );
    }

    private void Update()
    {
        
    }

    public void SetButtonDisable()
    {
        m_objFreeButton.gameObject.GetComponent<Image>().color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
        m_objBuyButton.gameObject.GetComponent<Image>().color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
        m_objFreeButton.GetComponent<Button>().enabled = false;
        m_objBuyButton.GetComponent<Button>().enabled = false;
        m_uiImgFreeIcon.gameObject.SetActive(false);
        m_bEnable = false;
    }

    public void SetButtonInfo(int nId, bool bFreeItem, int nItemCount, ActionCallback actBuy, string strBuyPrice = "")
    {
        m_nId = nId;
        m_actBuy = actBuy;

        m_objFreeButton.SetActive(bFreeItem);
        m_objBuyButton.SetActive(!bFreeItem);

        m_uiImgFreeIcon.gameObject.SetActive(false);

        // The unlimited sentinel shows localized text in the localization font; any other count
        // shows in the form x10.
        if (nItemCount == CItemManager.ITEM_COUNT_UNLIMITED)
        {
            m_uiTextItemCount.text = string.Format("<color=#FED903>{0}</color>", CLocalizationManager.Instance.GetLocString("TEXT_UNLIMITED"));
            m_uiTextItemCount.font = CLocalizationManager.Instance.GetFont();
        }
        else
        {
            m_uiTextItemCount.text = string.Format("x{0}", nItemCount);
        }

        if (bFreeItem == false)
        {
            // A paid tile with an empty price string shows a placeholder until it is set up again
            // with a price.
            if (strBuyPrice.Equals(string.Empty))
            {
                m_uiTextBuy.text = "---";
            }
            else
            {
                m_uiTextBuy.text = strBuyPrice;
            }
        }
    }

    void OnClicked_BuyButton()
    {
        if (m_actBuy != null)
        {
            m_actBuy(m_nId);
        }
    }

    public void SetFreeItem(int nRemainTimeSec)
    {
        if (nRemainTimeSec <= 0)
        {
            m_uiTextFree.text = "FREE";
            if (m_bEnable == true)
            {
                // The tween starts only when the icon goes from hidden to shown, so repeated
                // per-second calls do not start a new ping-pong loop each time.
                if ((false == m_uiImgFreeIcon.gameObject.activeSelf) && (m_bEnable == true))
                {
                    m_uiImgFreeIcon.gameObject.SetActive(true);
					LeanTween.scale(m_uiImgFreeIcon.gameObject, new Vector3(1.1f, 1.1f, 1.0f), 1.0f).setLoopPingPong().setEase(LeanTweenType.easeInElastic);
                }
                m_objFreeButton.GetComponent<Button>().enabled = true;
            }
        }
        else
        {
            m_uiImgFreeIcon.gameObject.SetActive(false);
            m_objFreeButton.GetComponent<Button>().enabled = false;

            // Hours do not wrap at 24: 3725 s shows as 01:02:05 and 90000 s as 25:00:00.
            long nSec = nRemainTimeSec % 60;
            long nMinute = (nRemainTimeSec / 60) % 60;
            long nHour = (nRemainTimeSec / 3600);
            m_uiTextFree.text = string.Format("{0:D2}:{1:D2}:{2:D2}", nHour, nMinute, nSec);
        }

    }
}
