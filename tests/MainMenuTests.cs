/*
 * Starts the Main scene with chosen play counts, coins and timestamps and checks what it shows,
 * schedules and opens. StartMain writes coins and PlayCount before loading, so the menu reads them
 * on start; Collected backdates a timestamp key to now minus the given seconds, which is how the
 * bonus tests make a bonus due or not. Scene changes are checked through Engine.CurrentScene after
 * a short run, and native calls through the log lines the stubs write.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Main scene: coins, the bonus airplane, the review prompt, the touch guide, play and continue.
public class MainMenuTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so this reset runs before each Fact.
    /// </summary>
    public MainMenuTests() { TestGame.NewInstall(); }

    /// <summary>
    /// Calling it again reloads Main with a new play count while other saved state carries over,
    /// which the review and guide tests rely on.
    /// </summary>
    static CMainManager StartMain(int nPlayCount, int nCoin = 0)
    {
        SavedThemes.Save(nCoin);
        PlayerPrefs.SetInt("PlayCount", nPlayCount);
        TestGame.Start("Main");
        return TestGame.Find<CMainManager>();
    }

    static string CoinText()
    {
        return TestGame.Find<CCoinView>().m_uiTextCoin.GetComponent<CLayerText>().m_uiText.text;
    }

    static void Collected(string strKey, long lAgo)
    {
        // Writes GetCurrentTime() - lAgo; with 4 * 3600 - 60 that is a minute short of four hours
        // ago.
        PlayerPrefs.SetInt(strKey, (int)(CCommon.Instance.GetCurrentTime() - lAgo));
    }

    [Fact]
    public void CoinsAreKeptAndShownAnimatedAfterTheDelay()
    {
        // 1200 coins show with a thousands separator after one frame.
        StartMain(1, 1200);
        Engine.Step();
        Assert.Equal("1,200", CoinText());

        // With a 1.5 second delay the display still reads 1,200 at 1.5 seconds and reaches 1,500
        // by 1.8.
        CCoinManager.Instance.AddCoin(300, false, true, 1.5f);
        Engine.Run(1.5f);
        Assert.Equal("1,200", CoinText());
        Engine.Run(0.3f);
        Assert.Equal("1,500", CoinText());

        // Earning 30 spawns three coin images, all removed within 3 seconds.
        CCoinManager.Instance.ActionEarnCoin(Vector3.zero, 30);
        Assert.Equal(3, Engine.Objects(true).Count(o => o.name == "Prefabs/CoinImage(Clone)"));
        Engine.Run(3f);
        Assert.DoesNotContain(Engine.Objects(true), o => o.name == "Prefabs/CoinImage(Clone)");

        // Main shows 1,500 after a restart, so the added coins were saved.
        TestGame.Restart();
        TestGame.Start("Main");
        Assert.Equal("1,500", CoinText());
    }

    [Fact]
    public void FreeBonusIsPaidAtOnceAndNotDueUntilItsTermPassed()
    {
        // With no bonus timestamp the free plane flies in, moving right, with its tail button
        // shown.
        CMainManager main = StartMain(1, 100);
        CAirPlainCoinBonus plane = TestGame.Find<CAirPlainCoinBonus>();
        Assert.False(plane.IsAdCoin());
        Assert.True(plane.m_uiBtnTail.gameObject.activeSelf);
        float fStartX = plane.transform.localPosition.x;
        Engine.Run(1f);
        Assert.True(plane.transform.localPosition.x > fStartX);

        // The tap pays 30 at once (100 to 130) and hides the tail; the display catches up within 2
        // seconds and the free bonus is no longer due.
        plane.m_uiBtnTail.onClick.Invoke();
        Assert.Equal(130, CCoinManager.Instance.GetCoin());
        Assert.False(plane.m_uiBtnTail.gameObject.activeSelf);
        Engine.Run(2f);
        Assert.Equal("130", CoinText());
        Assert.False(CCoinManager.Instance.IsNeedShowBonusCoin(false));

        // The free bonus term is four hours: a minute short it is not due, one second past it is.
        Collected("LastBonusCoinTime", 4 * 3600 - 60);
        Assert.False(CCoinManager.Instance.IsNeedShowBonusCoin(false));
        Collected("LastBonusCoinTime", 4 * 3600 + 1);
        Assert.True(CCoinManager.Instance.IsNeedShowBonusCoin(false));
    }

    [Fact]
    public void AdBonusPaysOnlyAWatchedAdAndASkippedOneBringsTheTailBack()
    {
        // A free bonus taken a minute ago leaves only the ad bonus, so the plane shows the ad
        // sprite.
        Collected("LastBonusCoinTime", 60);
        CMainManager main = StartMain(1, 100);
        CAirPlainCoinBonus plane = TestGame.Find<CAirPlainCoinBonus>();
        Assert.True(plane.IsAdCoin());
        Assert.Equal("UI/AD_airplane_02", plane.m_uiImgAirPlain.sprite.name);

        // Without a watched ad the tap shows loading, hides it, brings the tail back and pays
        // nothing; the ad bonus stays due.
        plane.m_uiBtnTail.onClick.Invoke();
        Engine.Run(0.5f);
        Assert.True(main.m_objLoading.activeSelf);
        Assert.False(plane.m_uiBtnTail.gameObject.activeSelf);
        Engine.Run(2f);
        Assert.False(main.m_objLoading.activeSelf);
        Assert.True(plane.m_uiBtnTail.gameObject.activeSelf);
        Assert.Equal(100, CCoinManager.Instance.GetCoin());
        Assert.True(CCoinManager.Instance.IsNeedShowBonusCoin(true));

        // With the ad reported as watched, the same tap pays 100 and uses the ad bonus up.
        CAdManager.Instance.SetWatchedForTest(true);
        plane.m_uiBtnTail.onClick.Invoke();
        Engine.Run(2.5f);
        Assert.Equal(200, CCoinManager.Instance.GetCoin());
        Assert.False(plane.m_uiBtnTail.gameObject.activeSelf);
        Assert.False(CCoinManager.Instance.IsNeedShowBonusCoin(true));
    }

    [Fact]
    public void NoBonusAirplaneWhenNoneIsDue()
    {
        // Both bonuses taken a minute ago, so no plane exists at all.
        Collected("LastBonusCoinTime", 60);
        Collected("LastAdBonusCoinTime", 60);
        StartMain(1);
        Assert.Null(TestGame.Find<CAirPlainCoinBonus>());
    }

    [Fact]
    public void ReviewPromptComesEveryTenPlaysAtMostThreeTimes()
    {
        // Prompts at 10 and 20 plays but not at 9 or 19; Escape then closes the open prompt
        // without quitting.
        Assert.False(StartMain(9).m_objReviewDialog.activeSelf);
        Assert.True(StartMain(10).m_objReviewDialog.activeSelf);
        Assert.False(StartMain(19).m_objReviewDialog.activeSelf);
        CMainManager main = StartMain(20);
        Assert.True(main.m_objReviewDialog.activeSelf);
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.False(main.m_objReviewDialog.activeSelf);
        Assert.False(Engine.QuitRequested);

        // The Review button asks on demand and uses up the third prompt.
        main.OnClicked_ReviewButton();
        main.OnClicked_ReviewNo();
        Assert.False(main.m_objReviewDialog.activeSelf);
        Assert.False(StartMain(40).m_objReviewDialog.activeSelf);
    }

    [Fact]
    public void ReviewYesOpensTheStoreAndNeverAsksAgain()
    {
        CMainManager main = StartMain(10);
        // Yes logs the opened store page and stops all later prompts, so 30 plays stays quiet.
        main.OnClicked_ReviewYes();
        Assert.True(TestGame.Logged("[browser] open market://details?id="));
        Assert.False(main.m_objReviewDialog.activeSelf);
        Assert.False(StartMain(30).m_objReviewDialog.activeSelf);
    }

    [Fact]
    public void TouchGuidePointsAtPlayInTheFirstPlaysAndTappingItPlays()
    {
        // With 0 plays the hand appears between 1.9 and 2.1 seconds, and tapping it opens the
        // Tutorial.
        StartMain(0);
        Engine.Run(1.9f);
        Assert.Null(Engine.Objects(true).FirstOrDefault(o => o.name == "Touch Guide Hand"));
        Engine.Run(0.2f);
        GameObject hand = Engine.Objects(true).First(o => o.name == "Touch Guide Hand");
        hand.GetComponent<Button>().onClick.Invoke();
        Engine.Run(0.2f);
        Assert.Equal("Tutorial", Engine.CurrentScene);

        // With 2 plays it waits about ten seconds; with 3 plays it does not come within 11
        // seconds.
        StartMain(2);
        Engine.Run(9.9f);
        Assert.Null(Engine.Objects(true).FirstOrDefault(o => o.name == "Touch Guide Hand"));
        Engine.Run(0.2f);
        Assert.NotNull(Engine.Objects(true).FirstOrDefault(o => o.name == "Touch Guide Hand"));

        StartMain(3);
        Engine.Run(11f);
        Assert.Null(Engine.Objects(true).FirstOrDefault(o => o.name == "Touch Guide Hand"));
    }

    [Fact]
    public void PlayOpensGameOrOffersContinueWhenABoardIsSaved()
    {
        // With no saved board Play goes straight to Game.
        StartMain(1).OnClicked_Play();
        Engine.Run(0.2f);
        Assert.Equal("Game", Engine.CurrentScene);

        CPlayBackup.Instance.SaveBackup(1, 0, false, TestGame.Board((x, y) => 1), 3);

        // With a saved board Play shows the continue choices and disables itself, staying in Main;
        // Continue sets ForceLoadBackup to 1 and then loads Game.
        CMainManager main = StartMain(2);
        main.OnClicked_Play();
        Assert.True(main.m_objPlaySubButtons.activeSelf);
        Assert.False(main.m_objPlayButton.GetComponent<Button>().enabled);
        Engine.Run(0.5f);
        Assert.Equal("Main", Engine.CurrentScene);

        main.OnClicked_Continue();
        Assert.Equal(1, PlayerPrefs.GetInt("ForceLoadBackup"));
        Engine.Run(0.2f);
        Assert.Equal("Game", Engine.CurrentScene);
    }

    [Fact]
    public void HighScorePictureReplacesThePlaceholderWhenSaved()
    {
        CMainManager main = StartMain(0);
        // With no history the placeholder shows, and its text differs between 0 plays and 1 play.
        Assert.True(main.m_objCityTempText.activeSelf);
        Assert.Equal("No plays yet. Build your first town!", main.m_objCityTempText.GetComponent<CLayerText>().m_uiText.text);
        Assert.Equal("Build a new town!", StartMain(1).m_objCityTempText.GetComponent<CLayerText>().m_uiText.text);

        // The history names Rank_900.png while the file written carries a Main_ prefix; that file
        // becomes the sprite, hiding the placeholder and the mountain.
        CHistoryManager.Instance.SetHistory(900, 3, "Rank_900.png", 1);
        // A PNG header of 540 x 944 pixels.
        byte[] png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 2, 28, 0, 0, 3, 176 }.CopyTo(png, 0);
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Main_Rank_900.png"), png);

        main = StartMain(1);
        Assert.False(main.m_objCityTempText.activeSelf);
        Assert.Equal(944f, main.m_sprHighScore.sprite.rect.height);
        Assert.False(main.m_objMountain.activeSelf);
    }

    [Fact]
    public void BadgeAfterFivePlaysAndCentredOptionButtons()
    {
        // The new badge appears from 5 plays, and the four option buttons sit 200 apart around the
        // centre.
        Assert.False(StartMain(4).m_objNewImage.activeSelf);
        CMainManager main = StartMain(5);
        Assert.True(main.m_objNewImage.activeSelf);
        Assert.Equal("UI/img_new", main.m_objNewImage.GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { -300f, -100f, 100f, 300f }, main.m_objOptionButtons.Select(b => b.transform.localPosition.x));

        // Once both the theme and deco new flags are saved, the badge hides even at 5 plays.
        PlayerPrefs.SetInt(CTypeDef.Instance.m_strThemeNewSave, 1);
        PlayerPrefs.SetInt(CTypeDef.Instance.m_strDecoNewSave, 1);
        Assert.False(StartMain(5).m_objNewImage.activeSelf);
    }

    [Fact]
    public void MenuButtonsOpenTheirScenesAndServices()
    {
        CMainManager main = StartMain(1);
        // Share and the other-games view are checked through the share sheet and web view log
        // lines; the web view address carries the language.
        main.OnClicked_Share();
        Assert.True(TestGame.Logged("[share sheet] My Little Town!!"));
        main.ShowOtherGame();
        Assert.True(TestGame.Logged("[web view] http://cdn.example/MLT/CGP/cgp.html?lang=English"));
        // The premium dialog opens, its download logs the premium id, and close hides it.
        main.OnClicked_OpenPremiumVersionDialog();
        Assert.True(main.m_objPremiumVersionDialog.activeSelf);
        main.OnClicked_DownloadPremiumVersion();
        Assert.True(TestGame.Logged("mltpremium"));
        main.OnClicked_ClosePremiumVersionDialog();
        Assert.False(main.m_objPremiumVersionDialog.activeSelf);

        // With no dialog open, Escape requests quitting, unlike Escape over the review prompt.
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(Engine.QuitRequested);

        // Theme and Ranking each load their scene within a frame.
        StartMain(1).OnClicked_Theme();
        Engine.Step();
        Assert.Equal("Shop", Engine.CurrentScene);
        StartMain(1).OnClicked_Ranking();
        Engine.Step();
        Assert.Equal("Ranking", Engine.CurrentScene);
    }
}
