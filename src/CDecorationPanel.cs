/*
 * Drives one purchasable decoration tile in a shop list. SetPanel fills it from a DecorationInfo
 * and wires its single button, and the owner later flips the purchased and selected flags through
 * SetPurchased and SetSelected. Each flag change reruns ApplyPanelState, which derives the visible
 * state from both flags. A click goes to the apply callback for an owned decoration and to the
 * coin-purchase callback otherwise; each callback receives the panel id set earlier.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDecorationPanel : MonoBehaviour
{
    public delegate void ActionCallback(int nPanelId);
    public Button m_uiBtnApply;
    public Image m_uiImagePreview;
    public Image m_uiImageApplied;

    public Text m_uiTextPrice;
    public Text m_uiTextPurchased;

    public GameObject m_objPriceInfo;

    bool m_bSelected = false;
    bool m_bPurchased = false;
    /// <summary>
    /// Stays -1 until SetPanelId or SetPanel assigns it; the callbacks pass whatever value it
    /// holds.
    /// </summary>
    int m_nPanelId = -1;

    ActionCallback m_actApply;
    ActionCallback m_actCoinBuy;
    // Use this for initialization
    void Start()
    {
        m_uiTextPurchased.text = CLocalizationManager.Instance.GetLocString("TEXT_PURCHASED");
        m_uiTextPurchased.font = CLocalizationManager.Instance.GetFont();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetPanel(int nPanelId, DecorationInfo info)
    {
        SetPanelId(nPanelId);
        m_bPurchased = info.bPurchased;
        m_bSelected = info.bSelected;

        m_uiTextPrice.text = string.Format("{0:N0}", info.nCoinPrice);
        // The preview sprite is loaded from a Resources path given in the info, and SetNativeSize
        // resizes the image to that sprite.
        m_uiImagePreview.sprite = Resources.Load(info.strPrevImgPath, typeof(Sprite)) as Sprite;
        m_uiImagePreview.SetNativeSize();

        this.ApplyPanelState();

        m_uiBtnApply.onClick.AddListener(OnClicked_Button);
    }

    public void SetDelegate(ActionCallback actApply, ActionCallback actCoinBuy)
    {
        m_actApply = actApply;
        m_actCoinBuy = actCoinBuy;
    }

    public void SetPurchased(bool bPurchased)
    {
        m_bPurchased = bPurchased;
        this.ApplyPanelState();
    }

    public void SetSelected(bool bSelected)
    {
        m_bSelected = bSelected;
        this.ApplyPanelState();
    }

    void ApplyPanelState()
    {
        // Selection counts only for purchased items: an unpurchased item gives NORMAL whatever
        // m_bSelected is, purchased and selected gives APPLYIED, and purchased alone gives
        // PURCHASED.
        PANEL_STATE e = PANEL_STATE.NORMAL;
        if (m_bPurchased)
        {
            if (m_bSelected)
                e = PANEL_STATE.APPLYIED;
            else
                e = PANEL_STATE.PURCHASED;
        }

        // Items not yet bought have their button and preview tinted to 40% grey; bought items show
        // at full color.
        float fDimColorValue = 1f;
        if (!m_bPurchased)
            fDimColorValue = 0.4f;

        m_uiBtnApply.gameObject.GetComponent<Image>().color = new Color(fDimColorValue, fDimColorValue, fDimColorValue, 1f);
        m_uiImagePreview.color = new Color(fDimColorValue, fDimColorValue, fDimColorValue, 1f);

        switch (e)
        {
            case PANEL_STATE.NORMAL:
                m_uiImageApplied.gameObject.SetActive(false);
                m_objPriceInfo.SetActive(true);
                m_uiTextPurchased.gameObject.SetActive(false);
                break;
            case PANEL_STATE.PURCHASED:
                m_uiImageApplied.gameObject.SetActive(false);
                m_objPriceInfo.SetActive(false);
                m_uiTextPurchased.gameObject.SetActive(true);
                break;
            case PANEL_STATE.APPLYIED:
                m_uiImageApplied.gameObject.SetActive(true);
                m_objPriceInfo.SetActive(false);
                m_uiTextPurchased.gameObject.SetActive(true);
                break;
        }
    }

    public int GetPanelId()
    {
        return m_nPanelId;
    }
    public void SetPanelId(int nId)
    {
        m_nPanelId = nId;
    }

    /// <summary>
    /// A click reaches a handler only after SetDelegate has run; a null callback makes the click do
    /// nothing.
    /// </summary>
    void OnClicked_Button()
    {
        if (m_bPurchased)
        {
            this.OnClicked_Apply();
        }
        else
        {
            this.OnClicked_PurchaseCoin();
        }
    }
    void OnClicked_Apply()
    {
        if (m_actApply != null)
            m_actApply(this.GetPanelId());
    }

    void OnClicked_PurchaseCoin()
    {
        if (m_actCoinBuy != null)
            m_actCoinBuy(this.GetPanelId());
    }
}
