/*
 * Starts the game at Intro and checks where it leads. On a first run that is the splash, the
 * start-up services and Tutorial; once a play count exists it is Main; choosing to continue loads
 * the backup into Game. It also loads every scene in turn and drives the command runner that calls
 * methods by name. Timings are checked by running the engine just short of and just past each
 * expected change.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The start: the Intro job and the scenes the example builds.
public class StartTests
{
    public StartTests() { TestGame.NewInstall(); }

    [Fact]
    public void IntroOpensTutorialOnFirstRun()
    {
        // A first run: no play count has been saved yet.
        TestGame.Start("Intro");

        Assert.Equal("splash_1080x1920", TestGame.Find<CIntroManager>().m_uiImageSplash.sprite.name);
        // Start-up schedules the come-back reminder, lists the achievements and tries to sign in,
        // which fails here.
        Assert.True(TestGame.Logged("come-back reminder scheduled"));
        Assert.True(TestGame.Logged("achievements listed"));
        Assert.True(TestGame.Logged("Sign-In Failed"));
        Assert.Equal("english", CLocalizationManager.Instance.GetCurrentLanguage().ToString());

        // The move to Tutorial comes between 0.4 and 0.6 s.
        Engine.Run(0.4f);
        Assert.Equal("Intro", Engine.CurrentScene);
        Engine.Run(0.2f);
        Assert.Equal("Tutorial", Engine.CurrentScene);
    }

    [Fact]
    public void IntroOpensMainAfterOneSecondOncePlayed()
    {
        PlayerPrefs.SetInt("PlayCount", 1);
        TestGame.Start("Intro");
        // With a play count, Main comes between 0.9 and 1.1 s.
        Engine.Run(0.9f);
        Assert.Equal("Intro", Engine.CurrentScene);
        Engine.Run(0.2f);
        Assert.Equal("Main", Engine.CurrentScene);
    }

    [Fact]
    public void IntroContinueLoadsTheBackupInGameOrOpensMain()
    {
        TestGame.Start("Intro");
        CIntroManager intro = TestGame.Find<CIntroManager>();
        // Continuing with true shows the cyan loading dialog, hides the backup dialog and saves
        // ForceLoadBackup as 1; Game is loaded within 0.1 s.
        intro.OnClicked_Continue(true);

        Assert.True(intro.m_objLoadingDialog.activeSelf);
        Assert.Equal("loading_cyan", intro.m_objLoadingDialog.GetComponent<CLoadingDialog>().m_uiImageLoading.sprite.name);
        Assert.False(intro.m_objBackupExistDialog.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("ForceLoadBackup"));
        Engine.Run(0.1f);
        Assert.Equal("Game", Engine.CurrentScene);

        TestGame.Start("Intro");
        // The play count is set only after Intro has started, yet declining to continue still
        // leads to Main after about a second.
        PlayerPrefs.SetInt("PlayCount", 1);
        TestGame.Find<CIntroManager>().OnClicked_Continue(false);
        Engine.Run(1.1f);
        Assert.Equal("Main", Engine.CurrentScene);
    }

    [Fact]
    public void EverySceneLoadsThroughLoadLevelWithoutException()
    {
        // Saves theme info first, so Shop loads without the LoadSkin exception of a first run.
        SavedThemes.Save();
        TestGame.Start("Intro");
        foreach (string strScene in new[] { "Main", "Shop", "Ranking", "Tutorial", "Game", "Intro" })
        {
            // Loads each scene through Application.LoadLevel and runs it for half a second.
            Application.LoadLevel(strScene);
            Engine.Run(0.5f);
            Assert.Equal(strScene, Engine.CurrentScene);
        }
        // Joining every exception line means a failure lists all of them at once.
        Assert.Equal("", string.Join("\n", TestGame.Log.Where(l => l.StartsWith("Exception"))));
    }

    [Fact]
    public void HostCommandsReachScriptsAndReportMistakes()
    {
        PlayerPrefs.SetInt("PlayCount", 1);
        TestGame.Start("Main");
        // A "call Type.Method" command runs that method on the scene's script, and Show returns
        // text with the dialog's "Rate Us".
        Commands.Run("call CMainManager.OnClicked_ReviewButton");
        Assert.True(TestGame.Find<CMainManager>().m_objReviewDialog.activeSelf);
        Assert.Contains("Rate Us", Commands.Show());

        // Each bad command throws CommandException: an unknown method, an unknown type, a method
        // run without the argument it takes, a wait with no number, and a click aimed at a field.
        Assert.Throws<CommandException>(() => Commands.Run("call CMainManager.NoSuchMethod"));
        Assert.Throws<CommandException>(() => Commands.Run("call NoSuchType.Start"));
        Assert.Throws<CommandException>(() => Commands.Run("call CSelectLanguageDialog.OnClicked_LanguageButton"));
        Assert.Throws<CommandException>(() => Commands.Run("wait soon"));
        Assert.Throws<CommandException>(() => Commands.Run("click CMainManager.m_fEventTime"));
    }
}
