/*
 * Loads the Tutorial and Game scenes through the TestGame and Engine harness, drives their scripts
 * and dialogs, and checks what they show after simulated time. Time passes only through
 * Engine.Step and Engine.Run(seconds), so each assertion after an animation depends on the run
 * lengths chosen before it. Tests that need saved data, such as a board backup or items, write it
 * before the scene starts so the scene reads it on load. StartGame and Show are the shared entry
 * points: one loads Game and hands back its manager, the other wakes a dialog of the loaded scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Tutorial scene, the Game scene's manager and the game scene's scripts.
public class GameSceneTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this reset runs before each Fact.
    /// </summary>
    public GameSceneTests() { TestGame.NewInstall(); }

    /// <summary>
    /// Calling it again reloads the scene and counts another play, as the backup test shows with
    /// PlayCount going from 1 to 2.
    /// </summary>
    static CGameManager StartGame()
    {
        TestGame.Start("Game");
        return TestGame.Find<CGameManager>();
    }

    /// <summary>
    /// Activates the scene's existing component and steps once, so its enabling code has run before
    /// the test configures it.
    /// </summary>
    static T Show<T>() where T : Component
    {
        T script = TestGame.Find<T>();
        script.gameObject.SetActive(true);
        Engine.Step();
        return script;
    }

    [Fact]
    public void BlockShowsItsLevelSpriteAndLabel()
    {
        // Cell (0, 0) of a new game is empty: level -1 and no sprite.
        CBlock block = StartGame().GetBlock(0, 0);
        Assert.Equal(-1, block.Level);
        Assert.Null(block.GetComponent<SpriteRenderer>().sprite);

        // The sprite suffix follows the level (4 gives _04) while the label shows level plus one
        // (Lv.5); the block pops to 1.2 scale and settles at 1 within 0.3 seconds.
        block.SetLevel(4, true);
        block.SetLevelLabel(4);
        Assert.Equal("Block/img_block_green_04", block.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Lv.5", block.m_uiTextLevel.text);
        Assert.Equal(1.2f, block.transform.localScale.x, 3);
        Engine.Run(0.3f);
        Assert.Equal(1f, block.transform.localScale.x, 3);

        // A base block keeps the level suffix but switches to the base sprite set once a property
        // is applied.
        block.IsBaseBlock = true;
        block.SetProperty(CBlock.Property.Green);
        Assert.Equal("Block/img_block_base_04", block.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void TutorialRunsBothLessonsThenOpensTheGame()
    {
        TestGame.Start("Tutorial");
        CEasyTutorial tutorial = TestGame.Find<CEasyTutorial>();
        Text text = TestGame.Find<CTextTypeWriter>().m_text;
        HashSet<string> setShown = new HashSet<string>();
        // Caps the wait at 25 * 30 = 750 frames and records every text shown on the way, so a
        // tutorial that never reaches its next buttons fails the assert below instead of hanging.
        for (int i = 0; i < 25 * 30 && !tutorial.m_objNextButtons.activeSelf; i++)
        {
            Engine.Step();
            setShown.Add(text.text);
        }
        Assert.True(tutorial.m_objNextButtons.activeSelf);
        // Each lesson-one line must have been fully shown at some frame; the partial typewriter
        // texts also collected do not matter.
        foreach (string strKey in new[] { "TEXT_START_TUTORIAL_1_1", "TEXT_START_TUTORIAL_1_2", "TEXT_START_TUTORIAL_1_3", "TEXT_START_TUTORIAL_1_4" })
            Assert.Contains(CLocalizationManager.Instance.GetLocString(strKey), setShown);
        // By the end of lesson one the second block has been merged to level 3 and the bar stands
        // between 0.6 and 0.8.
        Assert.Equal(3, tutorial.m_listBlock[1].GetComponent<CBlock>().Level);
        Assert.InRange(tutorial.m_uiScrollbarProgress.size, 0.6f, 0.8f);

        // Once More replays lesson one from the start.
        tutorial.Onclicked_OncemoreButton();
        // The reset is immediate: text and block level are cleared in the same call, and lesson
        // one then needs about 22 seconds to offer Next again.
        Assert.Equal("", text.text);
        Assert.Equal(0, tutorial.m_listBlock[1].GetComponent<CBlock>().Level);
        Engine.Run(22f);
        Assert.True(tutorial.m_objNextButtons.activeSelf);

        // Next starts lesson two; within 10 seconds its last line shows, the bar is full and the
        // button reads OK.
        tutorial.Onclicked_NextButton();
        Engine.Run(10f);
        Assert.Equal("All three merge together!", text.text);
        Assert.Equal(1f, tutorial.m_uiScrollbarProgress.size);
        Assert.Equal("OK", tutorial.m_layerTextNext.m_uiText.text);

        // The final Next loads Game within a frame and counts it as the first play.
        tutorial.Onclicked_NextButton();
        Engine.Step();
        Assert.Equal("Game", Engine.CurrentScene);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayCount"));
    }

    [Fact]
    public void LessonTwoPutsTheBlocksBackAtTheirStartsWhileHidden()
    {
        TestGame.Start("Tutorial");
        CEasyTutorial tutorial = TestGame.Find<CEasyTutorial>();
        Engine.Run(22f);
        Assert.True(tutorial.m_objNextButtons.activeSelf);
        // Moving the parent shows the check is on the block's local position, which must come back
        // regardless of where the tutorial sits.
        tutorial.transform.position = new Vector3(0f, 3f, 0f);
        SpriteRenderer block = tutorial.m_listBlock[2].GetComponent<SpriteRenderer>();

        tutorial.Onclicked_NextButton();
        // Just under a second after Next the block has faded out; 0.6 seconds later it is at its
        // start and opaque again, so the move happens while it is invisible.
        Engine.Run(0.97f);
        Assert.InRange(block.color.a, 0f, 0.1f);
        Engine.Run(0.6f);
        Assert.Equal(new Vector3(-1.7f, -1.8f, 0f), block.transform.localPosition);
        Assert.Equal(1f, block.color.a);
    }

    [Fact]
    public void TypeWriterTypesTextSetInTheFrameItIsCreated()
    {
        TestGame.Start("Tutorial");
        // SetText is called in the same frame the component is added, before it has updated once;
        // the text must still be typed and the callback fired within 0.5 seconds.
        CTextTypeWriter writer = new GameObject("Writer").AddComponent<CTextTypeWriter>();
        bool bFinished = false;
        writer.SetText("Hi", 0.2f, () => bFinished = true);
        Engine.Run(0.5f);
        Assert.Equal("Hi", writer.m_text.text);
        Assert.True(bFinished);
    }

    [Fact]
    public void GameCountsThePlayAndRestoresTheSavedBoardOnlyWhenAsked()
    {
        // Cell (x, y) holds (x + y) % 4 except (5, 5), which holds -2: so (2, 3) holds 5 % 4 = 1,
        // (3, 0) holds 3, and the -2 cell is hidden on restore.
        CPlayBackup.Instance.SaveBackup(2, 1, false, TestGame.Board((x, y) => x == 5 && y == 5 ? -2 : (x + y) % 4), 10);

        // Without ForceLoadBackup the backup is ignored and (2, 3) stays empty, though the play is
        // still counted.
        CGameManager game = StartGame();
        Assert.Equal(1, PlayerPrefs.GetInt("PlayCount"));
        Assert.Equal(-1, game.GetBlock(2, 3).Level);

        // With the flag set the board returns and the flag is cleared to 0, so a later start would
        // not restore again.
        PlayerPrefs.SetInt("ForceLoadBackup", 1);
        game = StartGame();
        Assert.Equal(2, PlayerPrefs.GetInt("PlayCount"));
        Assert.Equal(0, PlayerPrefs.GetInt("ForceLoadBackup"));
        Assert.Equal(1, game.GetBlock(2, 3).Level);
        Assert.Equal(3, game.GetBlock(3, 0).Level);
        Assert.Equal("Block/img_block_green_01", game.GetBlock(2, 3).GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(game.GetBlock(5, 5).gameObject.activeSelf);
        Assert.True(game.m_objTutorialLabel.activeSelf);

        game.m_clsShuffleTutorialDialog.gameObject.SetActive(true);
        game.m_clsShuffleTutorialDialog.ClickedCloseButton();
        Assert.False(game.m_clsShuffleTutorialDialog.gameObject.activeSelf);
    }

    [Fact]
    public void ContinueFromMainBringsTheSavedBoardBack()
    {
        // Each cell's level equals its column, so block (4, 2) must return as 4.
        CPlayBackup.Instance.SaveBackup(2, 1, false, TestGame.Board((x, y) => x), 10);
        PlayerPrefs.SetInt("PlayCount", 4);
        TestGame.Start("Main");
        TestGame.Find<CMainManager>().OnClicked_Continue();
        Engine.Run(0.3f);
        Assert.Equal(4, TestGame.Find<CGameManager>().GetBlock(4, 2).Level);
    }

    [Fact]
    public void TutorialAnimatorLeadsStepByStepAsTargetCellsReachTheirLevel()
    {
        CGameManager game = StartGame();
        CTutorialAnimator animator = TestGame.Find<CTutorialAnimator>();
        Text label = game.m_objTutorialLabel.GetComponent<Text>();
        // Step 0 shows the info panel and the Touch label first, then Move after about a second,
        // with the second block group dimmed to 0.5 red.
        animator.SetTutorialLevel(0);
        Engine.Run(0.2f);
        Assert.True(animator.m_objTutorialInfo.activeSelf);
        Assert.Equal("Drag the buildings onto the marked spots.", animator.m_objTutorialInfo.GetComponent<CTutorialInfo>().m_uiTextInfo.text);
        Assert.Equal("Touch", label.text);
        Engine.Run(1.1f);
        Assert.Equal("Move", label.text);
        Assert.Equal(0.5f, game.m_clsBlockGroupSecond.GetComponent<SpriteRenderer>().color.r);

        // Level 0 on (2, 3) advances the step: the second group lights to full and the first dims.
        game.GetBlock(2, 3).SetLevel(0, false);
        Engine.Run(2.2f);
        Assert.Equal(1f, game.m_clsBlockGroupSecond.GetComponent<SpriteRenderer>().color.r);
        Assert.Equal(0.5f, game.m_clsBlockGroupFirst.GetComponent<SpriteRenderer>().color.r);

        // Levels 1, 2 and 1 on (3, 3), (3, 4) and (2, 3), then 3 on (3, 3), finish the tutorial:
        // the label hides and the finish message is logged.
        game.GetBlock(3, 3).SetLevel(1, false);
        game.GetBlock(3, 4).SetLevel(2, false);
        game.GetBlock(2, 3).SetLevel(1, false);
        Engine.Run(6.5f);
        game.GetBlock(3, 3).SetLevel(3, false);
        Engine.Run(2.5f);
        Assert.False(game.m_objTutorialLabel.activeSelf);
        Assert.True(TestGame.Logged("Zero Finished!!"));
    }

    [Fact]
    public void GameOverShowsTitleScoresRankAndBestAfterTheCapture()
    {
        StartGame();
        CGameOverDialog dialog = Show<CGameOverDialog>();
        // The scoreboard stays hidden until a capture arrives, while title, retry icon, both score
        // texts and the bonus coin are already set.
        dialog.ShowResult(900, 900, 3, 2, null);
        Assert.False(dialog.m_objScoreBoard.activeSelf);
        Assert.Equal("Game Over", dialog.m_objTitleText.GetComponent<CLayerText>().m_uiText.text);
        Assert.Equal("UI/icon_retry", dialog.m_uiBtnReconstruct.sprite.name);
        Assert.Equal(new[] { "900", "900" }, new[] { dialog.m_objScoreBoard.GetComponent<CScoreBoard>().m_uiTextBestScore.text, dialog.m_objScoreBoard.GetComponent<CScoreBoard>().m_uiTextScore.text });
        Assert.True(dialog.m_uiImageBonusCoin.gameObject.activeSelf);

        // The capture reveals the scoreboard, rank 2 becomes Rank 2, and with score equal to best
        // the best image shows and its event is logged.
        dialog.CapturePasted(Resources.Load("UI/capture", typeof(Sprite)) as Sprite);
        Assert.True(dialog.m_objScoreBoard.activeSelf);
        Assert.Equal("Rank 2", dialog.m_objRankText.GetComponent<CLayerText>().m_uiText.text);
        Assert.True(dialog.m_objBestImage.activeSelf);
        Assert.True(TestGame.Logged("GameOverPopupBest"));

        // The trailing true gives the clear variant (Clear! and Next), rank -1 hides the rank
        // text, and a null capture still completes the showing.
        dialog.ShowResult(1000, 10, 0, -1, null, true);
        dialog.CapturePasted(null);
        Assert.Equal("Clear!", dialog.m_objTitleText.GetComponent<CLayerText>().m_uiText.text);
        Assert.Equal("Next", dialog.m_objReconstructText.GetComponent<CLayerText>().m_uiText.text);
        Assert.False(dialog.m_objRankText.activeSelf);
        Assert.False(dialog.m_objBestImage.activeSelf);
    }

    [Fact]
    public void TownLevelupShowsTheTownAndRewardsAndGuardsItsClosing()
    {
        StartGame();
        CTownLevelupDialog dialog = Show<CTownLevelupDialog>();
        // Town level 4 maps to badge_005, one past the level; the Shuffle bonus type names the ad
        // bonus Shuffles and places the two rewards at -292.8 and 92.4.
        dialog.SetTownInfo(GameMode.Normal, 4, 2500, 2, 3, CTypeDef.BonusType.Shuffle, 2);
        Assert.Equal("Badge/badge_005", dialog.m_uiImageIcon.sprite.name);
        Assert.Equal("Small Town", dialog.m_uiTextTownName.text);
        Assert.Equal("2500 people moved into your town!", dialog.m_uiTextTownDesc.text);
        Assert.Equal(-292.8f, dialog.m_objField.transform.localPosition.x, 3);
        Assert.Equal(92.4f, dialog.m_objShuffle.transform.localPosition.x, 3);
        Assert.Equal("Shuffles", dialog.m_uiTextAdBounsText.text);
        Assert.True(dialog.m_objAdButton.activeSelf);

        // Not in its first second, nor while the ad runs, nor for the two taps after it.
        Assert.False(dialog.CloseDialog());
        Engine.Run(1.1f);
        dialog.OnPlusBonus(true);
        Engine.Run(1.1f);
        Assert.False(dialog.CloseDialog());
        dialog.OnPlusBonus(false);
        dialog.HideAdButton();
        Assert.False(dialog.m_objAdButton.activeSelf);
        Engine.Run(1.1f);
        Assert.False(dialog.CloseDialog());
        Assert.False(dialog.CloseDialog());
        // SetEnableClosing(false) alone refuses a tap; switching it back on lets the next tap
        // close, and the dialog hides within 0.7 seconds.
        dialog.SetEnableClosing(false);
        Assert.False(dialog.CloseDialog());
        dialog.SetEnableClosing(true);
        Assert.True(dialog.CloseDialog());
        Engine.Run(0.7f);
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void TownLevelupByItemShowsThePlannedCityAndCountsTheItemDown()
    {
        // Five items are granted before the scene starts so the counter begins at x5.
        CItemManager.Instance.AddItemCount(false, 5);
        StartGame();
        CTownLevelupDialog dialog = Show<CTownLevelupDialog>();
        // Town level -1 is the item's planned city: a fixed name, the count with thousands
        // separators in a white colour tag, and no bonus info.
        dialog.SetTownInfo(GameMode.TurnLimit, -1, 12345, 0, 0);
        Assert.Equal("Planned City", dialog.m_uiTextTownName.text);
        Assert.Equal("A planned city brought <color=#FFFFFF>12,345</color> people to your town!", dialog.m_uiTextTownDesc.text);
        Assert.Equal("CRAIN", dialog.m_objTextReward2.GetComponent<Text>().text);
        Assert.False(dialog.m_objBonusInfo.activeSelf);
        Assert.Equal("x5", dialog.m_uiTextItemCount.text);
        // The dialog itself uses the item within 1.8 seconds, taking the count from x5 to x4.
        Engine.Run(1.8f);
        Assert.Equal("x4", dialog.m_uiTextItemCount.text);
    }

    [Fact]
    public void TurnCountsChangeColourAtTenAndFive()
    {
        StartGame();
        CLeftTurnView view = TestGame.Find<CLeftTurnView>();
        // Above 10 the count is plain; 10 turns orange and 5 red.
        view.SetLeftTurn(11);
        Assert.Equal("11", view.m_uiTextLeftTurn.text);
        view.MinusLeftTurn();
        Assert.Equal("<color=#FF9900>10</color>", view.m_uiTextLeftTurn.text);
        view.SetLeftTurn(6);
        view.MinusLeftTurn();
        Assert.Equal("<color=#FF0000>5</color>", view.m_uiTextLeftTurn.text);

        // Adding 10 over 0.5 seconds leaves the text unchanged at 0.5 seconds; by 1.7 it shows 5 +
        // 10 = 15, uncoloured again.
        view.AddLeftTurn(10, 0.5f);
        Engine.Run(0.5f);
        Assert.Equal("<color=#FF0000>5</color>", view.m_uiTextLeftTurn.text);
        Engine.Run(1.2f);
        Assert.Equal("15", view.m_uiTextLeftTurn.text);

        CAlertLeftTurn alert = TestGame.Find<CAlertLeftTurn>();
        // The alert uses the same orange for 8 and hides itself within 2.1 seconds.
        alert.ShowLeftTurn(8);
        Assert.Equal("<color=#FF9900>8</color>", alert.m_textLeftTurn.text);
        Assert.True(alert.IsShow());
        Engine.Run(2.1f);
        Assert.False(alert.IsShow());
    }

    [Fact]
    public void TurnItemProgressFillsAndCarriesTheOverflow()
    {
        StartGame();
        CTurnItemProgress progress = TestGame.Find<CTurnItemProgress>();
        // The ranges fit a bar of 100: 50 shows as about half, adding 80 with true fills it at
        // once, and after ResetConsumption the 30 left from 130 shows as about 0.3.
        progress.AddProgress(50);
        Engine.Run(2f);
        Assert.InRange(progress.m_uiScrollbarProgress.size, 0.45f, 0.5f);
        progress.AddProgress(80, true);
        Assert.True(progress.IsProgressFull());
        Assert.Equal(1f, progress.m_uiScrollbarProgress.size);
        progress.ResetConsumption();
        Assert.False(progress.IsProgressFull());
        Engine.Run(3f);
        Assert.InRange(progress.m_uiScrollbarProgress.size, 0.3f, 0.35f);
    }

    [Fact]
    public void EarnAnimationsFlyIconsAndItemsAreUsedUp()
    {
        CGameManager game = StartGame();
        // Three icons fly from 0 to x = 100, arrive within 0.5 seconds and are removed by 0.7.
        CEffectManager.Instance.ActionLinearEarnItem("ItemShop/img_people", Vector3.zero, new Vector3(100f, 0f, 0f), 3, game.transform);
        List<GameObject> listIcon = Engine.Objects(true).Where(o => o.name == "Prefabs/PlanCityItemImage(Clone)").ToList();
        Assert.Equal(3, listIcon.Count);
        Engine.Run(0.5f);
        Assert.Equal(100f, listIcon[0].transform.localPosition.x, 1);
        Engine.Run(0.2f);
        Assert.DoesNotContain(Engine.Objects(true), o => o.name == "Prefabs/PlanCityItemImage(Clone)");

        // The spread variant makes one icon per count inside the rect and removes both within 2.6
        // seconds.
        CEffectManager.Instance.ActionSpreadEarnItem("ItemShop/img_people", Vector3.zero, 2, game.transform, new Rect(-300, -300, 600, 600));
        Assert.Equal(2, Engine.Objects(true).Count(o => o.name == "Prefabs/PlanCityItemImage(Clone)"));
        Engine.Run(2.6f);
        Assert.DoesNotContain(Engine.Objects(true), o => o.name == "Prefabs/PlanCityItemImage(Clone)");

        // Two items minus one use must survive a restart, so the count is saved rather than only
        // held in memory.
        CItemManager.Instance.AddItemCount(false, 2);
        CItemManager.Instance.UsedItem();
        TestGame.Restart();
        Assert.Equal(1, CItemManager.Instance.GetItemCount());
    }
}
