/*
 * Runs the item shop screen, which has four tiles: id 0 is free, and ids 1 to 3 are sold through
 * CBilling and credit CItemManager. Start builds the tile table and asks billing for its products,
 * and the reply refills the tiles with store prices. A paid click opens a confirm dialog, and its
 * OnPurchase starts the store purchase. Results from purchases and restores both come back through
 * OnPurchaseComplete, which grants the items. Update refreshes the free-claim countdown once a
 * second and right after the dialog appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class CItemShopManager : MonoBehaviour
{
    /// <summary>
    /// Data for one tile: whether it is the free claim, how many items it grants (or the unlimited
    /// sentinel), and a price that starts out empty.
    /// </summary>
    private struct ItemInfo
    {
        public bool bFree;
        public int nItemCount;
        public string strPrice;

        public ItemInfo(bool bFree, int nItemCount, string strPrice = "")
        {
            this.bFree = bFree;
            this.nItemCount = nItemCount;
            this.strPrice = strPrice;
        }
    }

    public GameObject[] m_objPlannedCityItemBuyButtons;
    public GameObject m_objLoading;
    public GameObject m_objTextTitle;
    public Text m_uiTextPlannedCity;
    public Text m_uiTextPlannedCityDesc;
    public CMenuSwichingButton m_clsMenuSwichingButton;

    public GameObject m_objDialog;
    public GameObject m_objItemCount;
    public GameObject m_objItemCountText;

    public GameObject m_objPurchaseDlg;

    private Dictionary<int, ItemInfo> m_dicItemInfo;

    float m_fUpdateInterval = 0.0f;

    /// <summary>
    /// Set by OnPurchase, then read and cleared by OnPurchaseComplete, to tell a direct purchase
    /// apart from a restore.
    /// </summary>
    bool m_bClickedBuyButton = false;

    /// <summary>
    /// Starts as true, so a dialog that is already visible at startup is not treated as just shown.
    /// </summary>
    bool m_bDialogActive = true;

    // Use this for initialization
    void Start()
    {
        InitLocalizationText();

        RefreshItemCountInfo();
        
        // The reply comes through OnRequestForBillingProductsComplete, which runs InitItemButtons
        // again on success so the tiles get store prices.
        CBilling.Instance.RequestForBillingProducts(new OnRequestComplete(OnRequestForBillingProductsComplete));
       

        m_dicItemInfo = new Dictionary<int, ItemInfo>();

        m_dicItemInfo.Add(0, new ItemInfo(true, 3, string.Empty));
        m_dicItemInfo.Add(1, new ItemInfo(false, 10, string.Empty));
        m_dicItemInfo.Add(2, new ItemInfo(false, 30, string.Empty));
        m_dicItemInfo.Add(3, new ItemInfo(false, CItemManager.ITEM_COUNT_UNLIMITED, string.Empty));
        
        InitItemButtons();
    }

    void Update()
    {
        bool bShowJustNow = false;
        
        // Catches the frame where the dialog changes from hidden to shown, so the countdown is
        // filled at once instead of after up to a second.
        if (m_bDialogActive == false && m_objDialog.activeSelf == true)
        {
            bShowJustNow = true;
        }
        m_bDialogActive = m_objDialog.activeSelf;
        
        m_fUpdateInterval += Time.deltaTime;

        if (bShowJustNow == true || m_fUpdateInterval > 1.0f)
        {
            SetFreeItem();

            // Subtracting instead of resetting keeps the leftover fraction, so refreshes stay
            // about one second apart.
            m_fUpdateInterval -= 1.0f;
        }
    }
    
    void InitLocalizationText()
    {
        m_objTextTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_ITEM_SHOP"), CLocalizationManager.Instance.GetFont());
        m_uiTextPlannedCity.text = CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY");
        m_uiTextPlannedCity.font = CLocalizationManager.Instance.GetFont();
        m_uiTextPlannedCityDesc.text = string.Format("{0}<color=#CCCCCC>{1}</color>", CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY_DESC1"), CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY_DESC2"));
        m_uiTextPlannedCityDesc.font = CLocalizationManager.Instance.GetFont();
    }

    void SetFreeItem()
    {
        // The menu badge is updated even while the dialog is hidden; only the tile countdown needs
        // the dialog to be visible.
        if (CItemManager.Instance.IsReadyFreeItem())
            m_clsMenuSwichingButton.ShowBadge(ShopType.Item, CMenuButton.BadgeType.Free);
        else
            m_clsMenuSwichingButton.ShowBadge(ShopType.Item, CMenuButton.BadgeType.None);

        if (m_objDialog.activeSelf == false)
            return;

        m_objPlannedCityItemBuyButtons[0].GetComponent<CItemBuyButton>().SetFreeItem(CItemManager.Instance.GetRemainFreeItemTime());
    }

    void InitItemButtons()
    {
        for (int i = 0; i < 4; ++i)
        {
            // info is a copy of the struct, so the fetched price is not written back into the
            // dictionary; each call asks billing again, which is how a later call picks up store
            // prices.
            ItemInfo info = m_dicItemInfo[i];
            if (info.bFree == false && info.strPrice.Equals(string.Empty) == true)
            {
                info.strPrice = CBilling.Instance.GetPriceString(GetProductId(i));
            }
            m_objPlannedCityItemBuyButtons[i].GetComponent<CItemBuyButton>().SetButtonInfo(i, info.bFree, info.nItemCount, OnClicked_BuyButton, info.strPrice);

            if (info.bFree == true)
            {
                // SetButtonInfo has just hidden the free icon, so this restores the countdown or
                // FREE state straight away.
                SetFreeItem();
            }
        }

        if (CItemManager.Instance.IsUnlimitedItem())
        {
            SetUnlimitedItemAppliedStatus();
        }
    }

    void SetUnlimitedItemAppliedStatus()
    {
        for (int i = 0; i < 4; ++i)
        {
            m_objPlannedCityItemBuyButtons[i].GetComponent<CItemBuyButton>().SetButtonDisable();
        }
    }

    /// <summary>
    /// Reverse lookup of GetProductId over ids 0 to 3; -1 means no tile matches, and
    /// OnPurchaseComplete then ignores the result.
    /// </summary>
    public int GetItemIdWithProductId(string strProductId)
    {
        for (int i = 0; i < 4; ++i)
        {
            if (strProductId.Equals(GetProductId(i)))
            {
                return i;
            }
        }

        return -1;
    }

    public string GetProductId(int nId)
    {
        string strProductId = string.Empty;

        if (nId == 1)
        {
            strProductId = "planned_city_bundle1";
        }
        else if (nId == 2)
        {
            strProductId = "planned_city_bundle2";
        }
        else if (nId == 3)
        {
            strProductId = "planned_city_unlimited";
        }

        return strProductId;
    }

    public void OnClicked_BuyButton(int nId)
    {
        Debug.Log("OnClicked_BuyButton " + nId);

        // A free claim skips the dialog and billing and grants the items at once.
        ItemInfo info = m_dicItemInfo[nId];
        if (info.bFree)
        {
            ProcessPurchaseComplete(nId, false);
            return;
        }


        // For id 2 this gives the localized name followed by x30, in yellow; the unlimited tile
        // shows the localized unlimited text in place of the count.
        string strProductColorInfo = "<color=#FED903>" + CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY") + "x" + info.nItemCount + "</color>";


        if (info.nItemCount == CItemManager.ITEM_COUNT_UNLIMITED)
        {
            strProductColorInfo = "<color=#FED903>" + CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY") + " " + CLocalizationManager.Instance.GetLocString("TEXT_UNLIMITED") + "</color>";
        }

        string strDesc = string.Format(CLocalizationManager.Instance.GetLocString("TEXT_ITEM_PURCHASE_DESC"), strProductColorInfo);

        // The grey alert line is added only for counted bundles, not for the unlimited tile.
        if (info.nItemCount != CItemManager.ITEM_COUNT_UNLIMITED)
            strDesc += string.Format("\n<color=#555555>{0}</color>", CLocalizationManager.Instance.GetLocString("TEXT_APP_DELETE_ALERT"));

        m_objPurchaseDlg.GetComponent<CPurchaseDialog>().SetInfo(CLocalizationManager.Instance.GetLocString("TEXT_PURCHASE"),
                                                                 strDesc,
                                                                 CBilling.Instance.GetPriceString(GetProductId(nId)),
                                                                 nId,
                                                                 this.OnPurchase,
                                                                 false);
        m_objPurchaseDlg.SetActive(true);
    }

    public void OnPurchase(int nId)
    {
        m_objLoading.SetActive(true);

        m_bClickedBuyButton = true;
        CBilling.Instance.Purchase(GetProductId(nId), new OnPurchaseComplete(this.OnPurchaseComplete));
    }

    void ProcessPurchaseComplete(int nId, bool bRestorePurchase)
    {
        ItemInfo info = m_dicItemInfo[nId];

        // CItemManager handles the free timestamp and the unlimited sentinel; this method only
        // passes on the tile's count.
        CItemManager.Instance.AddItemCount(info.bFree, info.nItemCount);

        if (info.bFree == true)
        {
            SetFreeItem();
        }
        else
        {
            if (bRestorePurchase == false)
                CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.purchase, string.Format("buyItem_{0}", GetProductId(nId)), 1);
        }

        if (info.nItemCount == CItemManager.ITEM_COUNT_UNLIMITED)
        {
            SetUnlimitedItemAppliedStatus();
        }
        
        if (bRestorePurchase == false)
        {
            int nCount = info.nItemCount;
            // The sentinel is -99, so 99 is used instead to give the effect a positive count.
            if (nCount == CItemManager.ITEM_COUNT_UNLIMITED)
                nCount = 99;

            ActionEarnItem(m_objItemCount.transform.localPosition, nCount);
        }

        // The label updates 1.5 s later through the coroutine overload, not immediately.
        StartCoroutine(RefreshItemCountInfo(1.5f));
    }

    public void ActionEarnItem(Vector3 vecDestPos, int nEarnItemCount)
    {
        Rect rcArea = new Rect();
        // A 600 by 600 area centred on the origin, running from -300 to 300 on both axes.
        rcArea.x = -300; rcArea.width = 600; rcArea.y = -300; rcArea.height = 600;

        CEffectManager.Instance.ActionSpreadEarnItem("ItemShop/img_people", vecDestPos, nEarnItemCount, m_objDialog.transform, rcArea);
    }

	public void OnPurchaseComplete( string _productIdentifier, bool bResult )
	{
        int nId = GetItemIdWithProductId(_productIdentifier);
        Debug.Log("OnPurchaseComplete(Item) : " + _productIdentifier + " " + bResult);
        // bRestorePurchase holds the buy-click flag, and its negation is passed below. Results
        // that were not preceded by OnPurchase, such as those from RestorePurchase, are therefore
        // handled as restores.
        bool bRestorePurchase = m_bClickedBuyButton;

        m_objLoading.SetActive(false);
        m_bClickedBuyButton = false;

        // The flag is cleared and the overlay hidden before these checks, so a failed result, or
        // one that arrives while the dialog is hidden, still resets the screen but grants nothing.
        if (m_objDialog.activeSelf == false)
            return;

        if (bResult == false || nId == -1)
            return;

        ProcessPurchaseComplete(nId, bRestorePurchase == false);
    }

	IEnumerator TimeOutRestorePurchase()
	{
		// Hides the overlay after ten seconds whether or not the restore has answered;
		// OnPurchaseComplete may hide it sooner.
		yield return new WaitForSeconds(10.0f);
		m_objLoading.SetActive(false);
	}

	public void OnClicked_RestorePurchase()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		m_objLoading.SetActive(true);

		CBilling.Instance.RestorePurchase(new OnPurchaseComplete(this.OnPurchaseComplete));

		StartCoroutine(TimeOutRestorePurchase());
	}

    public void OnClicked_Back()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        Application.LoadLevel(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Main));
    }
    
    void OnRequestForBillingProductsComplete(bool bResult)
    {
        Debug.Log("OnRequestForBillingProductsComplete " + bResult);
        if (bResult == false)
            return;

        InitItemButtons();
    }

    IEnumerator RefreshItemCountInfo(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        RefreshItemCountInfo();
    }

    /// <summary>
    /// Unlimited shows only the localized unlimited text; otherwise the localized label is followed
    /// by the current count in yellow.
    /// </summary>
    void RefreshItemCountInfo()
    {
        m_objItemCountText.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();

        if (CItemManager.Instance.IsUnlimitedItem())
        {
            m_objItemCountText.GetComponent<Text>().text = string.Format("<color=#FED903>{0}</color>", CLocalizationManager.Instance.GetLocString("TEXT_UNLIMITED"));
        }
        else
        {
            m_objItemCountText.GetComponent<Text>().text = string.Format("{0}   <color=#FED903>{1}</color>", CLocalizationManager.Instance.GetLocString("TEXT_CURRENT"), CItemManager.Instance.GetItemCount());
        }
    }
}
