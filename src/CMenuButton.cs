/*
 * Runs a shop tab button. SetButton gives it a shop type, a label and a click callback, and a
 * click hands the button itself back to that callback so the owner can tell which tab was pressed.
 * The button also swaps its own sprite between focused and unfocused, and it shows an optional
 * badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuButton : MonoBehaviour
{
    public enum BadgeType
    {
        None,
        New,
        Free,
    }

    public delegate void ActionCallback(CMenuButton clsMenuButton);

    public Image m_uiImgBadge;
    public Button m_uiBtn;
    public Text m_uiText;

    ShopType m_shopType;
    ActionCallback m_actCallback;

    // Use this for initialization
    void Awake()
    {
        this.ShowBadge(BadgeType.None);
    }
    void Start()
    {
        m_uiText.font = CLocalizationManager.Instance.GetFont();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public ShopType GetShopType()
    {
        return m_shopType;
    }

    public void SetButton(ShopType shopType, string strText, CMenuButton.ActionCallback callback)
    {
        m_shopType = shopType;
        m_uiText.text = strText;
        m_actCallback = callback;
    }

    public void OnClicked_Button()
    {
        if (m_actCallback != null)
            m_actCallback(this);
    }
    public void SetSelected(bool bSelected)
    {
        // Sprites are reloaded from Resources on each call.
        if (bSelected)
            m_uiBtn.GetComponent<Image>().sprite = Resources.Load("ItemShop/img_tab_focused", typeof(Sprite)) as Sprite;
        else
            m_uiBtn.GetComponent<Image>().sprite = Resources.Load("ItemShop/img_tab_unfocused", typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// None hides the badge and returns. New loads the new sprite, and every other value, which
    /// here is Free, loads the free sprite before the badge is shown.
    /// </summary>
    public void ShowBadge(BadgeType badgeType)
    {
        if (badgeType == BadgeType.None)
        {
            m_uiImgBadge.gameObject.SetActive(false);
            return;
        }
        Debug.Log("ShowBadge : " + badgeType);

        if (badgeType == BadgeType.New)
            m_uiImgBadge.sprite = Resources.Load("UI/img_new", typeof(Sprite)) as Sprite;
        else
            m_uiImgBadge.sprite = Resources.Load("UI/img_free", typeof(Sprite)) as Sprite;

        m_uiImgBadge.gameObject.SetActive(true);
    }
}
