/*
 * Drives one skin card in the shop. SetPanel fills it once: it loads the preview and icon by skin
 * id, sets the prices and wires the buttons. SetPanelState later moves the card between NORMAL,
 * PURCHASED and APPLYIED, each with its own background, buttons and badge. Coin, in-app and apply
 * clicks only forward the panel id to the delegates from SetDelegate. Selecting or previewing also
 * brightens the preview and, for an owned skin, applies it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSkinPanel : MonoBehaviour
{
    public delegate void ActionCallback(int nPanelId);
    public Button m_uiBtnCoinBuy;
    public Button m_uiBtnIapBuy;
    public Button m_uiBtnSelect;
    public Image m_uiImagePreview;
    public Text m_uiTextTitle;
    public Image m_uiImageIcon;
    public Image m_uiImageBackground;
    public GameObject m_uiImgApplied;
    public Text m_uiTextApplied;

    public Button m_uiBtnPreview;
    public Text m_uiTextPreview;

    bool m_bSelected = false;

    ActionCallback m_actApply;
    ActionCallback m_actCoinBuy;
    ActionCallback m_actIapBuy;
    ActionCallback m_actSelect;

    /// <summary>
    /// Set directly by SetPanel and through SetPanelState; OnClicked_Select reads it to decide
    /// whether selecting also applies the skin.
    /// </summary>
    PANEL_STATE m_nPanelState;
    int m_nPanelId = -1;
    // Use this for initialization
    void Start()
    {
        m_uiTextApplied.text = CLocalizationManager.Instance.GetLocString("TEXT_APPLIED");
        m_uiTextApplied.font = CLocalizationManager.Instance.GetFont();

        m_uiTextPreview.text = CLocalizationManager.Instance.GetLocString("TEXT_PREVIEW");
        m_uiTextPreview.font = CLocalizationManager.Instance.GetFont();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void SetButtonState(bool bCoin, bool bIap, bool bPreview)
    {
        m_uiBtnCoinBuy.gameObject.SetActive(bCoin);
        m_uiBtnIapBuy.gameObject.SetActive(bIap);
        m_uiBtnPreview.gameObject.SetActive(bPreview);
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
    /// Both the select and preview buttons land here. The select callback fires first, then the
    /// preview is brightened, and only a skin that is not NORMAL also raises the apply callback.
    /// </summary>
    void OnClicked_Select()
    {
        if (m_actSelect != null)
            m_actSelect(this.GetPanelId());
        this.SetSelected(true);
        if( this.GetPanelState() != PANEL_STATE.NORMAL)
            OnClicked_Apply();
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

    void OnClicked_PurchaseIap()
    {
        if (m_actIapBuy != null)
            m_actIapBuy(this.GetPanelId());
    }

    public PANEL_STATE GetPanelState()
    {
        return m_nPanelState;
    }

    public void SetSelected(bool bSelected)
    {
        m_bSelected = bSelected;
        if (m_bSelected)
            ShowDim(true);
        else
            ShowDim(false);
    }

    /// <summary>
    /// true gives full color and false a 40% grey, so SetSelected(true) brightens the preview.
    /// </summary>
    public void ShowDim(bool bShow)
    {
        float fDimColorValue = 1f;
        if (!bShow)
            fDimColorValue = 0.4f;

        m_uiImagePreview.color = new Color(fDimColorValue,fDimColorValue,fDimColorValue, 1f);
    }

    public bool IsSelected()
    {
        return m_bSelected;
    }
    public void SetPanelState(PANEL_STATE nPanelState)
    {
        m_nPanelState = nPanelState;
        ApplyPanelState(m_nPanelState);
    }

    public void SetDelegate(ActionCallback actApply, ActionCallback actCoinBuy, ActionCallback actIapBuy, ActionCallback actSelect)
    {
        m_actApply = actApply;
        m_actCoinBuy = actCoinBuy;
        m_actIapBuy = actIapBuy;
        m_actSelect = actSelect;
    }
    /// <summary>
    /// NORMAL gets a 0.7 grey background, shows the coin, IAP and preview buttons, hides the
    /// applied badge and dims the preview. PURCHASED and APPLYIED get a white background with all
    /// three buttons hidden, and only APPLYIED shows the badge. Neither changes the preview tint.
    /// </summary>
    private void ApplyPanelState(PANEL_STATE nPanelState)
    {
        switch(nPanelState)
        {
            case PANEL_STATE.NORMAL:
                m_uiImageBackground.color = new Color(0.7f, 0.7f, 0.7f, 1f);
                this.SetButtonState(true, true, true);
                m_uiImgApplied.SetActive(false);
                ShowDim(false);
                break;
            case PANEL_STATE.PURCHASED:
                m_uiImageBackground.color = new Color(1f, 1f, 1f, 1f);
                this.SetButtonState(false, false, false);
                m_uiImgApplied.SetActive(false);
                break;
            case PANEL_STATE.APPLYIED:
                m_uiImageBackground.color = new Color(1f, 1f, 1f, 1f);
                this.SetButtonState(false, false, false);
                m_uiImgApplied.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// The state layout is applied before the IAP price is examined, so the price branch below has
    /// the last word on the IAP button.
    /// </summary>
    public void SetPanel(int nId, PANEL_STATE nPanelState, string strTitle, string strIcon, double dCoinPrice, string strIapPrice)
    {
        this.SetPanelId(nId);
        m_nPanelState = nPanelState;
        m_uiTextTitle.text = strTitle;
        // The coin price is shown rounded to a whole number with group separators.
        m_uiBtnCoinBuy.gameObject.GetComponentInChildren<Text>().text = string.Format("{0:N0}", dCoinPrice);
        // The preview path uses the id padded to two digits; for example, id 3 gives
        // Skin/img_theme_03.
        m_uiImagePreview.sprite = Resources.Load(string.Format("Skin/img_theme_{0:D2}",nId), typeof(Sprite)) as Sprite;
        SetIconImage(nId);

        this.ApplyPanelState(m_nPanelState);

        if (strIapPrice == string.Empty || strIapPrice == null)
        {
            // With no IAP price, the coin button takes over the IAP button's spot and the IAP
            // button is hidden. With a price, only a NORMAL panel shows the IAP button, carrying
            // that text.
            m_uiBtnCoinBuy.transform.localPosition = m_uiBtnIapBuy.transform.localPosition;
            m_uiBtnIapBuy.gameObject.SetActive(false);
        }
        else if (m_nPanelState == PANEL_STATE.NORMAL)
        {
            m_uiBtnIapBuy.gameObject.SetActive(true);
            m_uiBtnIapBuy.gameObject.GetComponentInChildren<Text>().text = strIapPrice;
        }

        m_uiBtnCoinBuy.onClick.AddListener(OnClicked_PurchaseCoin);
        m_uiBtnIapBuy.onClick.AddListener(OnClicked_PurchaseIap);       
        m_uiBtnSelect.onClick.AddListener(OnClicked_Select);
        m_uiBtnPreview.onClick.AddListener(OnClicked_Select);
    }

    /// <summary>
    /// The id is cast to the skin enum, and any id outside the listed cases gets the default icon.
    /// SetNativeSize then sizes the image to whichever sprite loaded.
    /// </summary>
    private void SetIconImage(int nId)
    {
        CSkinManager.SKIN_ID e = (CSkinManager.SKIN_ID)nId;
        switch(e)
        {
            case CSkinManager.SKIN_ID.RandomSkin:
                m_uiImageIcon.sprite = Resources.Load("icon_random", typeof(Sprite)) as Sprite;
                break;
            case CSkinManager.SKIN_ID.DefaultSkin:
                m_uiImageIcon.sprite = Resources.Load("icon_default", typeof(Sprite)) as Sprite;
                break;
            case CSkinManager.SKIN_ID.Xmas:
                m_uiImageIcon.sprite = Resources.Load("icon_gift", typeof(Sprite)) as Sprite;
                break;
            case CSkinManager.SKIN_ID.Egypt:
                m_uiImageIcon.sprite = Resources.Load("icon_egypt", typeof(Sprite)) as Sprite;
                break;
            case CSkinManager.SKIN_ID.Paris:
                m_uiImageIcon.sprite = Resources.Load("icon_paris", typeof(Sprite)) as Sprite;
                break;
            case CSkinManager.SKIN_ID.China:
                m_uiImageIcon.sprite = Resources.Load("icon_china", typeof(Sprite)) as Sprite;
                break;
            default:
                m_uiImageIcon.sprite = Resources.Load("icon_default", typeof(Sprite)) as Sprite;
                break;
        }

        m_uiImageIcon.SetNativeSize();
    }
}
