/*
 * Groups the three shop tabs. Start labels them Skin, Decoration and Item with localized text and
 * wires each to OnClicked_menuButton. A click highlights the pressed tab, unhighlights the rest,
 * and reports the tab's shop type through the delegate from SetDelegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CMenuSwichingButton : MonoBehaviour {
    public delegate void ActionCallback(ShopType shopType);

    public List<CMenuButton> m_listMenuButtons;

    ActionCallback m_actChangedButton;
    int m_nSelectedButtonId = 0;

    // Use this for initialization
    void Start () {
        // Initialise the CMenuButtons
        m_listMenuButtons[0].SetButton(ShopType.Skin, CLocalizationManager.Instance.GetLocString("TEXT_THEMES"), OnClicked_menuButton);
        m_listMenuButtons[1].SetButton(ShopType.Decoration, CLocalizationManager.Instance.GetLocString("TEXT_DECORATIONS"), OnClicked_menuButton);
        m_listMenuButtons[2].SetButton(ShopType.Item, CLocalizationManager.Instance.GetLocString("TEXT_ITEMS"), OnClicked_menuButton);

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetDelegate(ActionCallback actChangedButton)
    {
        m_actChangedButton = actChangedButton;
    }

    /// <summary>
    /// Matches tabs by their position in the list; an id outside the list leaves every tab
    /// unselected.
    /// </summary>
    public void SetSelectedMenu(int nSelectedButtonId)
    {
        int nCountId = 0;
        foreach (CMenuButton menu in m_listMenuButtons)
        {
            if (nCountId == nSelectedButtonId)
                menu.SetSelected(true);
            else
                menu.SetSelected(false);

            nCountId++;
        }
    }

    /// <summary>
    /// Only the first tab with that shop type gets the badge; if no tab matches, nothing changes.
    /// </summary>
    public void ShowBadge(ShopType shopType, CMenuButton.BadgeType type)
    {
        foreach (CMenuButton menu in m_listMenuButtons)
        {
            if (menu.GetShopType() == shopType)
            {
                menu.ShowBadge(type);
                break;
            }
        }
    }
    public void ShowBadge(int nButtonId, CMenuButton.BadgeType type)
    {
        m_listMenuButtons[nButtonId].ShowBadge(type);
    }

    /// <summary>
    /// If the button is not in the list, the previous selection stays. SetDelegate must be called
    /// first, since the callback is invoked without a null check.
    /// </summary>
    public void OnClicked_menuButton(CMenuButton clickedBtn)
    {
        int nCountId = 0;
        foreach (CMenuButton menu in m_listMenuButtons)
        {
            if (menu == clickedBtn)
            {
                m_nSelectedButtonId = nCountId;
                break;
            }
            nCountId++;
        }
        this.SetSelectedMenu(m_nSelectedButtonId);
        m_actChangedButton(m_listMenuButtons[m_nSelectedButtonId].GetShopType());
    }
}
