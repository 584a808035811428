/*
 * Purchase dialog that shows a title, a description, a button label and a coin or dollar icon. On
 * the buy click it passes the stored skin id to the callback and hides itself. SetInfo must run
 * before the buy click, since it supplies both the callback and the id.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPurchaseDialog : MonoBehaviour {

    public CLayerText m_textTitle;
    public CLayerText m_textButton;
    public Text       m_uiTextDesc;

    public Button m_uiBtnBuy;
    public Button m_uiBtnClose;

    public Image  m_uiImageCoinIcon;

    /// <summary>
    /// Receives the id that was given to SetInfo as nSkinId.
    /// </summary>
    public delegate void OnPurchase(int nPanelId);
    private OnPurchase m_delegate;

    /// <summary>
    /// Stays -1 until SetInfo sets it.
    /// </summary>
    private int m_nSkinId = -1;

    // Use this for initialization
    void Start () 
    {
    }
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void SetInfo(string strTitle, string strDesc, string strButtonText, int nSkinId, OnPurchase func, bool bCoinPrice = true)
    {
        m_nSkinId = nSkinId;
        m_delegate = func;

        SetTitle(strTitle);
        SetDescription(strDesc);
        SetButtonText(strButtonText);

        // Icons load by name from a Resources folder; if the sprite is not found, the image gets a
        // null sprite.
        if (bCoinPrice)
        {
            m_uiImageCoinIcon.sprite = Resources.Load("icon_coin", typeof(Sprite)) as Sprite;
        }
        else
        {
            m_uiImageCoinIcon.sprite = Resources.Load("icon_dollar", typeof(Sprite)) as Sprite;
        }
    }

    public void SetTitle(string strTitle)
    {
        m_textTitle.SetText(strTitle, CLocalizationManager.Instance.GetFont());
    }

    public void SetDescription(string strDesc)
    {
        m_uiTextDesc.text = strDesc;
        m_uiTextDesc.font = CLocalizationManager.Instance.GetFont();
    }

    public void SetButtonText(string strText)
    {
        // Passes null as the font, where the title and description pass the localized font.
        m_textButton.SetText(strText, null);
    }

    public void OnClicked_Purchase()
    {
        // The dialog hides only after the callback returns, so the callback still sees it active.
        m_delegate(m_nSkinId);
        gameObject.SetActive(false);
    }

}
