// The scene builders: what each scene file of the game would hold, built in code because no scene
// file is here. One builder per scene name of CSceneManager. The engine stand-in fills the
// inspector fields left null; these builders add the lists the scripts index, the references two
// scripts share, and hide the dialogs and overlays that start hidden.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Intro", BuildIntro);
        Engine.RegisterScene("Main", BuildMain);
        Engine.RegisterScene("Game", BuildGame);
        Engine.RegisterScene("Shop", BuildShop);
        Engine.RegisterScene("Ranking", BuildRanking);
        Engine.RegisterScene("Tutorial", BuildTutorial);
        Engine.RegisterPrefab("Prefabs/SkinPanel", BuildSkinPanel);
        Engine.RegisterPrefab("Prefabs/DecorationPanel", BuildDecorationPanel);
    }

    // The labels of a panel are inside the images and buttons they belong to.
    static void Inside(Component label, GameObject owner)
    {
        label.transform.SetParent(owner.transform, false);
    }

    static void BuildSkinPanel(GameObject obj)
    {
        CSkinPanel panel = obj.AddComponent<CSkinPanel>();
        Inside(panel.m_uiTextApplied, panel.m_uiImgApplied);
        Inside(panel.m_uiTextPreview, panel.m_uiBtnPreview.gameObject);
        Add<Text>("Price", true, panel.m_uiBtnCoinBuy.transform);
        Add<Text>("Price", true, panel.m_uiBtnIapBuy.transform);
    }

    static void BuildDecorationPanel(GameObject obj)
    {
        CDecorationPanel panel = obj.AddComponent<CDecorationPanel>();
        Inside(panel.m_uiTextPrice, panel.m_objPriceInfo);
    }

    // A script added to an object that starts hidden gets Awake and Start only once it is shown.
    static T Add<T>(string strName, bool bActive = true, Transform parent = null) where T : Component
    {
        GameObject obj = new GameObject(strName);
        obj.transform.SetParent(parent, false);
        obj.SetActive(bActive);
        return obj.AddComponent<T>();
    }

    // Points a field at the scene's shared object in place of the one the engine filled in.
    static void Share<T>(ref T field, T shared) where T : Object
    {
        GameObject filled = field is Component c ? c.gameObject : field as GameObject;
        if (filled != null) Object.Destroy(filled);
        field = shared;
    }

    static void Hide(params GameObject[] objs)
    {
        foreach (GameObject obj in objs) obj.SetActive(false);
    }

    static List<GameObject> Children(Transform parent, string strName, int nCount)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < nCount; i++)
        {
            GameObject obj = new GameObject(strName + " " + i);
            obj.transform.SetParent(parent, false);
            list.Add(obj);
        }
        return list;
    }

    static void AddSkinObjects(CSkinManager skin)
    {
        skin.m_listSkinObject.AddRange(Children(skin.transform, "Skin Object", CSkinManager.MAX_SKIN_COUNT - 1));
    }

    static void BuildIntro()
    {
        GameObject loading = new GameObject("Loading Dialog");
        loading.SetActive(false);
        loading.AddComponent<CLoadingDialog>();

        CIntroManager intro = Add<CIntroManager>("Intro Manager");
        Share(ref intro.m_objLoadingDialog, loading);
        Hide(intro.m_objBackupExistDialog);
    }

    static void BuildMain()
    {
        CSkinManager skin = Add<CSkinManager>("Skin Manager");
        AddSkinObjects(skin);

        CSelectLanguageDialog language = Add<CSelectLanguageDialog>("Select Language Dialog", false);
        List<GameObject> listFlag = Children(language.transform, "Language Button", 3);
        for (int i = 0; i < listFlag.Count; i++)
        {
            listFlag[i].transform.localPosition = new Vector3(0f, 200f - 200f * i, 0f);
            language.m_listLanguageButtons.Add(listFlag[i].AddComponent<Button>());
        }

        COptionDialog option = Add<COptionDialog>("Option Dialog", false);
        Share(ref option.m_objSelectedLanguageDialog, language.gameObject);

        CMainManager main = Add<CMainManager>("Main Manager");
        Share(ref main.m_objOptionDialog, option.gameObject);
        main.m_objOptionButtons = Children(main.m_objOptionPanel.transform, "Option Button", 4).ToArray();
        main.m_sprHighScore.sprite = Resources.Load("UI/img_main_town", typeof(Sprite)) as Sprite;
        // The dialogs' labels are inside them.
        foreach (GameObject text in new[] { main.m_objTextReviewTitle, main.m_objTextReviewDesc, main.m_objTextNotNow, main.m_objTextOk })
            text.transform.SetParent(main.m_objReviewDialog.transform, false);
        main.m_objTextNewGame.transform.SetParent(main.m_objPlaySubButtons.transform, false);
        main.m_objTextContinue.transform.SetParent(main.m_objPlaySubButtons.transform, false);
        Hide(main.m_objReviewDialog, main.m_objPremiumVersionDialog, main.m_objLoading, main.m_objPlaySubButtons,
            main.m_objCityTempImg, main.m_objCityTempText);
    }

    static void BuildShop()
    {
        CSkinManager skin = Add<CSkinManager>("Skin Manager");
        AddSkinObjects(skin);

        CPurchaseDialog purchase = Add<CPurchaseDialog>("Purchase Dialog", false);

        CMenuSwichingButton menu = Add<CMenuSwichingButton>("Menu Switching Button");
        for (int i = 0; i < 3; i++)
        {
            CMenuButton button = Add<CMenuButton>("Menu Button " + i, true, menu.transform);
            // The tab's Button calls the tab, as set in the scene's inspector.
            button.m_uiBtn.onClick.AddListener(button.OnClicked_Button);
            menu.m_listMenuButtons.Add(button);
        }

        CShopManager shop = Add<CShopManager>("Shop Manager");
        CItemShopManager itemShop = Add<CItemShopManager>("Item Shop Manager");
        Share(ref shop.m_clsMenuSwichingButton, menu);
        Share(ref itemShop.m_clsMenuSwichingButton, menu);
        Share(ref shop.m_clsItemShopManager, itemShop);
        Share(ref shop.m_objPurchaseDlg, purchase.gameObject);
        Share(ref itemShop.m_objPurchaseDlg, purchase.gameObject);
        Share(ref itemShop.m_objLoading, shop.m_objLoading);
        Share(ref itemShop.m_objDialog, shop.m_objItemShopView);
        shop.m_clsBuildingManager.name = "Building Manager";

        // The item view holds the four buy buttons: the free item and three bundles.
        List<GameObject> listButton = Children(shop.m_objItemShopView.transform, "Item Buy Button", 4);
        foreach (GameObject obj in listButton) obj.AddComponent<CItemBuyButton>();
        itemShop.m_objPlannedCityItemBuyButtons = listButton.ToArray();
        itemShop.m_objItemCount.transform.SetParent(shop.m_objItemShopView.transform);
        itemShop.m_objItemCountText.transform.SetParent(shop.m_objItemShopView.transform);

        shop.m_objThemeSkinGroup.transform.SetParent(shop.m_objThemeScrollView.transform, false);
        shop.m_objDecorationSkinGroup.transform.SetParent(shop.m_objDecorationScrollView.transform, false);
        foreach (GameObject text in new[] { shop.m_objTextAlertDlgTitle, shop.m_objTextAlertDlgDesc, shop.m_objTextAlertDlgOk })
            text.transform.SetParent(shop.m_objAlertDlg.transform, false);
        shop.m_objTextRandomDesc.transform.SetParent(shop.m_objRandomSkinText.transform, false);

        Hide(shop.m_objLoading, shop.m_objAlertDlg, shop.m_objRandomSkinText);
    }

    static void BuildRanking()
    {
        Add<CRankingManager>("Ranking Manager");
    }

    static void BuildTutorial()
    {
        GameObject text = new GameObject("Tutorial Text");
        text.AddComponent<CTextTypeWriter>();

        CEasyTutorial tutorial = Add<CEasyTutorial>("Easy Tutorial");
        Share(ref tutorial.m_objTutorialText, text);
        // Lesson one runs about 21 s and lesson two about 9 s; the bar spans both.
        tutorial.m_fStep1Timer = 21f;
        tutorial.m_fStep2Timer = 9f;
        Inside(tutorial.m_layerTextNext, tutorial.m_objNextButtons);
        Inside(tutorial.m_layerTextOnesmore, tutorial.m_objNextButtons);

        tutorial.m_listBase.AddRange(Children(tutorial.transform, "Base", 4));
        tutorial.m_listBlock.AddRange(Children(tutorial.transform, "Block", 4));
        for (int i = 0; i < 4; i++)
        {
            Vector3 vecPos = new Vector3(i % 2 == 0 ? -1.7f : 1.7f, i < 2 ? 0f : -1.8f, 0f);
            tutorial.m_listBase[i].transform.localPosition = vecPos;
            tutorial.m_listBase[i].AddComponent<SpriteRenderer>().sprite = Resources.Load("Block/img_block_base_00", typeof(Sprite)) as Sprite;
            tutorial.m_listBlock[i].transform.localPosition = vecPos;
            tutorial.m_listBlock[i].AddComponent<CBlock>().SetLevel(0, false);
        }
    }

    static void BuildGame()
    {
        CTutorialAnimator animator = Add<CTutorialAnimator>("Tutorial Animator");
        Hide(animator.m_objTutorialInfo);
        animator.m_objTutorialInfo.AddComponent<CTutorialInfo>();

        CShuffleTutorialDialog shuffle = Add<CShuffleTutorialDialog>("Shuffle Tutorial Dialog", false);

        CGameManager game = Add<CGameManager>("Game Manager");
        Share(ref game.m_clsTutorialAnimator, animator);
        Share(ref game.m_clsShuffleTutorialDialog, shuffle);
        game.m_clsBlockGroupFirst.transform.localPosition = new Vector3(-1.7f, -7f, 0f);
        game.m_clsBlockGroupSecond.transform.localPosition = new Vector3(1.7f, -7f, 0f);
        // The tutorial label follows the hand through the scene's camera.
        Camera camera = Add<Camera>("Main Camera");
        Share(ref game.m_objTutorialLabel.AddComponent<CWorldSpaceLabel>().m_mainCam, camera);
        Hide(game.m_objTutorialLabel);

        Add<CLeftTurnView>("Left Turn View");
        Add<CAlertLeftTurn>("Alert Left Turn");
        Add<CTurnItemProgress>("Turn Item Progress");
        Add<CGameOverDialog>("Game Over Dialog", false);
        // Each celebration effect keeps its renderer on CParticleSort's sorting layer.
        CTownLevelupDialog levelup = Add<CTownLevelupDialog>("Town Levelup Dialog", false);
        foreach (ParticleSystem pts in new[] { levelup.m_ptsCelebrate1, levelup.m_ptsCelebrate2 })
        {
            pts.gameObject.AddComponent<Renderer>();
            pts.gameObject.AddComponent<CParticleSort>();
        }
    }
}
