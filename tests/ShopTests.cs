/*
 * Runs the Shop scene and its item shop tab against the coin, skin, decoration, item and billing
 * managers. StartShop saves the six-theme purchase info and a coin balance, loads Shop and steps
 * once, so the panels exist before a test reads them. Coin purchases go through the panel buttons
 * and CPurchaseDialog. Store purchases go through CBilling, which answers unpaid unless a test
 * first marks that product paid. MakeFreeItemReady writes the saved free-item time before the shop
 * starts, so the shop sees a free item waiting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Shop scene: tabs, themes, decorations, the preview town and the item shop.
public class ShopTests
{
    public ShopTests() { TestGame.NewInstall(); }

    static CShopManager StartShop(int nCoin)
    {
        // nCoin becomes the saved balance the scene reads when it loads.
        SavedThemes.Save(nCoin);
        TestGame.Start("Shop");
        // One step after loading lets the shop build its panels before Find and the panel lists
        // are read.
        Engine.Step();
        return TestGame.Find<CShopManager>();
    }

    /// <summary>
    /// The panel index is the theme id as SavedThemes lays it out: 0 the random slot, 1 the owned
    /// default, then Christmas, Egypt, Paris and China.
    /// </summary>
    static CSkinPanel Panel(CShopManager shop, int nId) { return shop.m_listSkinPanel[nId].GetComponent<CSkinPanel>(); }

    static void MakeFreeItemReady()
    {
        // Backdates the last free-item time to one second beyond the term, saved as whole minutes
        // and leftover seconds, so the item counts as ready.
        long lPast = CCommon.Instance.GetCurrentTime() - CTypeDef.Instance.m_nFreeItemTerm - 1;
        PlayerPrefs.SetInt("LastGetFreeItemTime", (int)(lPast / 60));
        PlayerPrefs.SetInt("LastGetFreeItemTimeSec", (int)(lPast % 60));
    }

    [Fact]
    public void FirstRunWithoutPurchaseInfoStopsInLoadSkinButTheItemShopWorks()
    {
        TestGame.Start("Shop");
        Engine.Step();
        // Without SavedThemes.Save there is no purchase info, and loading the skins ends in an
        // exception logged from CSkinManager.LoadSkin. The item shop still builds and shows a
        // count of 0.
        Assert.Contains(TestGame.Log, l => l.StartsWith("Exception") && l.Contains("CSkinManager.LoadSkin"));
        Assert.Equal("Current   <color=#FED903>0</color>", TestGame.Find<CItemShopManager>().m_objItemCountText.GetComponent<Text>().text);
    }

    [Fact]
    public void TabsSwitchViewAndTitleAndClearTheirNewBadge()
    {
        CShopManager shop = StartShop(0);
        CMenuSwichingButton menu = shop.m_clsMenuSwichingButton;
        Assert.True(shop.m_objThemeScrollView.activeSelf);
        Assert.Equal("Select Theme", shop.m_layerTextTitle.m_uiText.text);
        // On a first visit the theme tab shows no new badge and the decoration tab does.
        Assert.False(menu.m_listMenuButtons[0].m_uiImgBadge.gameObject.activeSelf);
        Assert.True(menu.m_listMenuButtons[1].m_uiImgBadge.gameObject.activeSelf);

        // Clicking a tab swaps in its scroll view and title and hides that tab's badge for good.
        menu.m_listMenuButtons[1].m_uiBtn.onClick.Invoke();
        Assert.True(shop.m_objDecorationScrollView.activeSelf);
        Assert.False(shop.m_objThemeScrollView.activeSelf);
        Assert.Equal("Select Decorations", shop.m_layerTextTitle.m_uiText.text);
        Assert.False(menu.m_listMenuButtons[1].m_uiImgBadge.gameObject.activeSelf);

        menu.m_listMenuButtons[2].m_uiBtn.onClick.Invoke();
        Assert.True(shop.m_objItemShopView.activeSelf);
        // The active tab's button takes the focused sprite.
        Assert.Equal("ItemShop/img_tab_focused", menu.m_listMenuButtons[2].m_uiBtn.GetComponent<Image>().sprite.name);
        Assert.False(menu.m_listMenuButtons[2].m_uiImgBadge.gameObject.activeSelf);

        MakeFreeItemReady();
        TestGame.Restart();
        shop = StartShop(0);
        // The shop is checked after 1.1 s of running. The item tab then shows the free badge,
        // while the decoration badge cleared before the restart stays off, so clearing it was
        // saved.
        Engine.Run(1.1f);
        Assert.Equal("UI/img_free", shop.m_clsMenuSwichingButton.m_listMenuButtons[2].m_uiImgBadge.sprite.name);
        Assert.False(shop.m_clsMenuSwichingButton.m_listMenuButtons[1].m_uiImgBadge.gameObject.activeSelf);
    }

    [Fact]
    public void BuyingAThemeWithCoinsTakesThemAndIsKeptAcrossRuns()
    {
        CShopManager shop = StartShop(5000);
        // Six panels, one per saved theme; Christmas sells for the 3,000 coins SavedThemes gives
        // it.
        Assert.Equal(6, shop.m_listSkinPanel.Count);
        Assert.Equal("Christmas", Panel(shop, 2).m_uiTextTitle.text);

        Panel(shop, 2).m_uiBtnCoinBuy.onClick.Invoke();
        CPurchaseDialog dialog = shop.m_objPurchaseDlg.GetComponent<CPurchaseDialog>();
        Assert.True(shop.m_objPurchaseDlg.activeSelf);
        // The description shows the title in colour and the price with a thousands separator,
        // which the invariant culture set by Restart supplies.
        Assert.Equal("Buy the <color=#FED903>Christmas</color> theme for 3,000 coins?", dialog.m_uiTextDesc.text);
        dialog.OnClicked_Purchase();

        // 5000 - 3000 leaves 2000, and the panel turns purchased at once.
        Assert.Equal(2000, CCoinManager.Instance.GetCoin());
        Assert.Equal(PANEL_STATE.PURCHASED, Panel(shop, 2).GetPanelState());
        Assert.DoesNotContain("Christmas", PlayerPrefs.GetString("PInfo"));

        TestGame.Restart();
        TestGame.Start("Shop");
        // After the restart the skin manager still reports Christmas as purchased, and the balance
        // stays at 2000.
        Assert.Equal(PANEL_STATE.PURCHASED, CSkinManager.Instance.GetSkinInfo()[2].nState);
        Assert.Equal(2000, CCoinManager.Instance.GetCoin());
    }

    [Fact]
    public void TooFewCoinsShowsTheAlertAndTakesNothing()
    {
        // 2999 is one coin short of the 3,000 price.
        CShopManager shop = StartShop(2999);
        Panel(shop, 2).m_uiBtnCoinBuy.onClick.Invoke();
        Assert.False(shop.m_objPurchaseDlg.activeSelf);
        Assert.True(shop.m_objAlertDlg.activeSelf);
        Assert.Equal("You don't have enough coins.", shop.m_objTextAlertDlgDesc.GetComponent<Text>().text);
        Assert.Equal(2999, CCoinManager.Instance.GetCoin());
        // The alert replaces the purchase dialog, and neither the coins nor the panel change.
        Assert.Equal(PANEL_STATE.NORMAL, Panel(shop, 2).GetPanelState());
    }

    [Fact]
    public void StoreAnswersUnpaidUnlessATestMadeTheProductPaid()
    {
        CShopManager shop = StartShop(0);
        // The store answers unpaid, so the loading overlay is hidden again and Egypt stays NORMAL.
        shop.OnClicked_PurchaseWithIap(3);
        Assert.False(shop.m_objLoading.activeSelf);
        Assert.Equal(PANEL_STATE.NORMAL, Panel(shop, 3).GetPanelState());

        // Once theme_egypt is marked paid, the same request for panel 3 ends with it purchased.
        CBilling.Instance.SetPaidForTest("theme_egypt");
        shop.OnClicked_PurchaseWithIap(3);
        Assert.Equal(PANEL_STATE.PURCHASED, Panel(shop, 3).GetPanelState());
    }

    [Fact]
    public void SelectingAnOwnedThemeAppliesItAndRebuildsThePreview()
    {
        CShopManager shop = StartShop(0);
        // The preview town starts with six buildings.
        Assert.Equal(6, shop.m_clsBuildingManager.transform.childCount);
        Panel(shop, 1).m_uiBtnSelect.onClick.Invoke();
        Assert.Equal(PANEL_STATE.APPLYIED, Panel(shop, 1).GetPanelState());

        // Marks Christmas owned without buying it: the entry is changed and assigned back into the
        // list, and the panel is set to match so its select button works.
        CSkinManager.SKIN_INFO christmas = CSkinManager.Instance.GetSkinInfo()[2];
        christmas.nState = PANEL_STATE.PURCHASED;
        CSkinManager.Instance.GetSkinInfo()[2] = christmas;
        Panel(shop, 2).SetPanelState(PANEL_STATE.PURCHASED);
        Panel(shop, 2).m_uiBtnSelect.onClick.Invoke();
        // One step lets the preview finish rebuilding before it is counted.
        Engine.Step();

        Assert.Equal(PANEL_STATE.APPLYIED, Panel(shop, 2).GetPanelState());
        // Applying a theme returns the theme applied before it to PURCHASED, so only one panel is
        // applied at a time.
        Assert.Equal(PANEL_STATE.PURCHASED, Panel(shop, 1).GetPanelState());
        Assert.Equal("Skin/2/bg_ptn_main_upper", CSkinManager.Instance.m_objMainUpper.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(6, shop.m_clsBuildingManager.transform.childCount);
        // The six buildings are rebuilt from Skin/2 sprites, and SkinId 2 is saved.
        Assert.All(Enumerable.Range(0, 6), i => Assert.StartsWith("Skin/2/Building/", shop.m_clsBuildingManager.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal(2, PlayerPrefs.GetInt("SkinId"));
    }

    [Fact]
    public void RandomPanelRotatesTheOwnedThemesEveryFiveSeconds()
    {
        CShopManager shop = StartShop(0);
        CSkinManager.SKIN_INFO christmas = CSkinManager.Instance.GetSkinInfo()[2];
        christmas.nState = PANEL_STATE.PURCHASED;
        CSkinManager.Instance.GetSkinInfo()[2] = christmas;

        // The random slot cycles through the owned themes. With Default and Christmas owned, after
        // 5.1 s the upper sprite must have changed to the other one of Skin/1 and Skin/2.
        Panel(shop, 0).m_uiBtnSelect.onClick.Invoke();
        Assert.True(shop.m_objRandomSkinText.activeSelf);
        string strFirst = CSkinManager.Instance.m_objMainUpper.GetComponent<SpriteRenderer>().sprite.name;
        Engine.Run(5.1f);
        string strSecond = CSkinManager.Instance.m_objMainUpper.GetComponent<SpriteRenderer>().sprite.name;
        Assert.NotEqual(strFirst, strSecond);
        Assert.Contains(strSecond, new[] { "Skin/1/bg_ptn_main_upper", "Skin/2/bg_ptn_main_upper" });
    }

    [Fact]
    public void PreviewTownLaysDecorationsOutAsTheirArrangementSays()
    {
        CShopManager shop = StartShop(0);
        CBuildingManager town = shop.m_clsBuildingManager;
        town.DestructBuildingAll();
        // The count is read after a step, since the buildings are expected gone only once that
        // frame has run.
        Engine.Step();
        Assert.Equal(0, town.transform.childCount);

        // Decoration 104 places six pieces 1.7 apart along x, with each neighbouring pair checked
        // to three decimals.
        town.ConstructDecoration(104);
        float[] xs = Enumerable.Range(0, town.transform.childCount).Select(i => town.transform.GetChild(i).localPosition.x).ToArray();
        Assert.Equal(6, xs.Length);
        Assert.All(xs.Zip(xs.Skip(1), (a, b) => b - a), d => Assert.Equal(1.7f, d, 3));

        // Decoration 101 adds four pieces, ten in all. Removing 104 then leaves only 101's four,
        // all with the same small sprite.
        town.ConstructDecoration(101);
        Assert.Equal(10, town.transform.childCount);
        town.DestructDecoration(104);
        Engine.Step();
        Assert.Equal(4, town.transform.childCount);
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal("Decoration/img_deco_item_01_small", town.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name));
    }

    [Fact]
    public void DecorationsAreBoughtToggledAndCappedAtFive()
    {
        CShopManager shop = StartShop(30000);
        shop.m_dicDecorationPanel[10].GetComponent<CDecorationPanel>().m_uiBtnApply.onClick.Invoke();
        shop.m_objPurchaseDlg.GetComponent<CPurchaseDialog>().OnClicked_Purchase();
        // Decoration 10 costs 5,000 here: 30000 drops to 25000.
        Assert.Equal(25000, CCoinManager.Instance.GetCoin());

        TestGame.Restart();
        shop = StartShop(25000);
        // After the restart it stays bought, and its apply button now toggles it: on, its three
        // pieces join the six buildings (9); off, they go after a step (6).
        Assert.True(CDecorationManager.Instance.GetDecorationInfo(10).bPurchased);
        shop.m_dicDecorationPanel[10].GetComponent<CDecorationPanel>().m_uiBtnApply.onClick.Invoke();
        Assert.Equal(9, shop.m_clsBuildingManager.transform.childCount);
        shop.m_dicDecorationPanel[10].GetComponent<CDecorationPanel>().m_uiBtnApply.onClick.Invoke();
        Engine.Step();
        Assert.Equal(6, shop.m_clsBuildingManager.transform.childCount);

        // Buys and selects decorations 1 to 5 directly, reaching the limit.
        foreach (int nId in new[] { 1, 2, 3, 4, 5 })
        {
            CDecorationManager.Instance.PurchasedDecoration(nId);
            shop.OnClicked_SetDecoration(nId);
        }
        CDecorationManager.Instance.PurchasedDecoration(6);
        // A sixth selection is refused with the alert; it stays unselected and the count stays 5.
        shop.OnClicked_SetDecoration(6);
        Assert.True(shop.m_objAlertDlg.activeSelf);
        Assert.Equal("You can use up to 5 decorations at once.", shop.m_objTextAlertDlgDesc.GetComponent<Text>().text);
        Assert.False(CDecorationManager.Instance.GetDecorationInfo(6).bSelected);
        Assert.Equal(5, CDecorationManager.Instance.GetSelectedDecorationCount());
    }

    [Fact]
    public void FreeItemGivesThreeWhenReadyThenShowsTheTimeLeft()
    {
        MakeFreeItemReady();
        CShopManager shop = StartShop(0);
        // Opens the item tab through its button; the step lets the tab build its buy buttons.
        shop.m_clsMenuSwichingButton.m_listMenuButtons[2].OnClicked_Button();
        Engine.Step();
        CItemBuyButton free = TestGame.Find<CItemShopManager>().m_objPlannedCityItemBuyButtons[0].GetComponent<CItemBuyButton>();
        Assert.Equal("FREE", free.m_uiTextFree.text);

        // Taking the free item gives three items and turns the label into a countdown from
        // 24:00:00 with the button disabled.
        free.m_objFreeButton.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(3, CItemManager.Instance.GetItemCount());
        Assert.Equal("24:00:00", free.m_uiTextFree.text);
        Assert.False(free.m_objFreeButton.GetComponent<Button>().enabled);
        // The count label shows 3 only after 1.6 s of running.
        Engine.Run(1.6f);
        Assert.Equal("Current   <color=#FED903>3</color>", TestGame.Find<CItemShopManager>().m_objItemCountText.GetComponent<Text>().text);
    }

    [Fact]
    public void BundlesAskThenGoToTheStoreWhichGrantsOnlyPaidProducts()
    {
        CShopManager shop = StartShop(0);
        CItemShopManager items = TestGame.Find<CItemShopManager>();
        shop.m_clsMenuSwichingButton.m_listMenuButtons[2].OnClicked_Button();
        Engine.Step();

        // Bundle 1 asks first. The confirmed purchase goes to the store, which answers unpaid, so
        // loading hides and no items arrive.
        items.OnClicked_BuyButton(1);
        Assert.True(items.m_objPurchaseDlg.activeSelf);
        items.m_objPurchaseDlg.GetComponent<CPurchaseDialog>().OnClicked_Purchase();
        Assert.False(items.m_objLoading.activeSelf);
        Assert.Equal(0, CItemManager.Instance.GetItemCount());

        CBilling.Instance.SetPaidForTest("planned_city_unlimited");
        // With planned_city_unlimited marked paid, purchase 3 grants unlimited items. After 1.6 s
        // the count reads Unlimited and the second buy button is disabled.
        items.OnPurchase(3);
        Engine.Run(1.6f);
        Assert.True(CItemManager.Instance.IsUnlimitedItem());
        Assert.Equal("<color=#FED903>Unlimited</color>", items.m_objItemCountText.GetComponent<Text>().text);
        Assert.False(items.m_objPlannedCityItemBuyButtons[1].GetComponent<CItemBuyButton>().m_objBuyButton.GetComponent<Button>().enabled);
    }

    [Fact]
    public void RestoreFindsNothingAndHidesLoadingWithinTenSecondsThenBackGoesHome()
    {
        CShopManager shop = StartShop(0);
        // Restore shows loading and finds nothing; the overlay is still up at 9.9 s and gone by
        // 10.1 s.
        shop.OnClicked_RestorePurchase();
        Assert.True(shop.m_objLoading.activeSelf);
        Engine.Run(9.9f);
        Assert.True(shop.m_objLoading.activeSelf);
        Engine.Run(0.2f);
        Assert.False(shop.m_objLoading.activeSelf);
        Assert.Equal(0, CItemManager.Instance.GetItemCount());

        // The item shop's Back reaches Main after one step.
        TestGame.Find<CItemShopManager>().OnClicked_Back();
        Engine.Step();
        Assert.Equal("Main", Engine.CurrentScene);
    }
}
