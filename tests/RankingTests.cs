/*
 * Checks the Ranking scene against history saved through CHistoryManager. It covers how each saved
 * score becomes a panel, what an empty history shows, how the game services buttons behave when
 * sign-in fails, and how Back and Escape leave the scene. Each test seeds data, restarts so the
 * managers read it back from saved data, then starts the scene and reads its components.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The Ranking scene: the score history and the game services buttons.
public class RankingTests
{
    public RankingTests() { TestGame.NewInstall(); }

    [Fact]
    public void HistoryShowsOnePanelPerScoreHighestFirst()
    {
        // The scores are saved lowest first, yet the panels must come highest first. The second
        // value picks the town name and badge: 11 gives Megalopolis with badge_012, and 2 gives
        // Farm Village.
        CHistoryManager.Instance.SetHistory(1500, 2, "Rank_1500.png", 1);
        // The saved path points to another folder, but the picture is written under the same file
        // name in persistentDataPath. The scene is expected to find it there, so only the file
        // name part of the saved path counts.
        CHistoryManager.Instance.SetHistory(98765, 11, "/old/path/Rank_98765.png", 1);
        byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 0, 0, 0, 2, 0 };
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Rank_98765.png"), png);
        // Restart makes the scene read the history from saved data rather than from the manager
        // instance that wrote it.
        TestGame.Restart();
        TestGame.Start("Ranking");

        CRankingManager ranking = TestGame.Find<CRankingManager>();
        Assert.Equal(2, ranking.m_objHistoryPanel.Count);
        CScorePanel first = ranking.m_objHistoryPanel[0].GetComponent<CScorePanel>();
        CScorePanel second = ranking.m_objHistoryPanel[1].GetComponent<CScorePanel>();
        Assert.Equal(new[] { "1", "98,765", "Megalopolis" }, new[] { first.m_uiTextRank.text, first.m_uiTextScore.text, first.m_uiTextTownName.text });
        Assert.Equal("Badge/badge_012", first.m_uiImageBadge.sprite.name);
        Assert.True(first.m_uiImageScreenShot.gameObject.activeSelf);
        Assert.Equal(512f, first.m_uiImageScreenShot.sprite.rect.height);
        Assert.Equal(new[] { "2", "1,500", "Farm Village" }, new[] { second.m_uiTextRank.text, second.m_uiTextScore.text, second.m_uiTextTownName.text });
        // The 1500 entry has no picture file at all, so its screenshot image stays hidden.
        Assert.False(second.m_uiImageScreenShot.gameObject.activeSelf);
    }

    [Fact]
    public void NoHistoryShowsNoPanel()
    {
        TestGame.Start("Ranking");
        Assert.Empty(TestGame.Find<CRankingManager>().m_objHistoryPanel);
        // Building an empty list must not throw; any line starting "Exception" would show one that
        // was caught and logged.
        Assert.DoesNotContain(TestGame.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void GameServicesButtonsTrySignInOpenTheirScreenOnlyOnceSignedInAndReport()
    {
        TestGame.Start("Ranking");
        CRankingManager ranking = TestGame.Find<CRankingManager>();
        ranking.OnClicked_Achievement();
        // Sign-in fails here, so each button tries to sign in and doesn't open its screen, yet
        // still logs its analytics event with a count of 1.
        Assert.True(TestGame.Logged("Sign-In Failed"));
        Assert.False(TestGame.Logged("would open the achievements screen"));
        Assert.True(TestGame.Logged("[analytics] gameService AchievementShow 1"));

        // Clearing the log keeps the lines from the achievements click from satisfying the
        // leaderboard asserts.
        TestGame.Log.Clear();
        ranking.OnClicked_GlobalRanking();
        Assert.True(TestGame.Logged("Sign-In Failed"));
        Assert.False(TestGame.Logged("would open the leaderboard"));
        Assert.True(TestGame.Logged("[analytics] gameService gameCenterShow 1"));
    }

    [Fact]
    public void BackAndEscapeOpenMainAndTheTitleIsLocalized()
    {
        TestGame.Start("Ranking");
        // Escape leaves the scene the same way Back does; 0.1 s of engine time lets the load of
        // Main finish.
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
        Assert.Equal("Main", Engine.CurrentScene);

        CLocalizationManager.Instance.SetCurrentLanguageString("korean", true);
        TestGame.Start("Ranking");
        CRankingManager ranking = TestGame.Find<CRankingManager>();
        Assert.Equal("최고 점수", ranking.m_objTextTitle.GetComponent<CLayerText>().m_uiText.text);
        // In Korean the title is expected at y = -14 as well as translated.
        Assert.Equal(-14f, ranking.m_objTextTitle.transform.localPosition.y);
        ranking.OnClicked_Back();
        // One step after Back is enough to reach Main.
        Engine.Step();
        Assert.Equal("Main", Engine.CurrentScene);
    }
}
