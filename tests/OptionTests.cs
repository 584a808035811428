/*
 * Drives the option dialog of the Main scene and the localization manager through the TestGame
 * helpers, and checks both what the player sees and what survives a restart. The constructor gives
 * each test a fresh install. OpenOptions saves theme info and a play count, loads Main and clicks
 * the options button, so each test starts with the dialog open. Restart keeps the data folder but
 * sets every static field named like "instance" back to null. Asserts made after a Restart
 * therefore check saved data, not objects still in memory.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Localization, sound and the option dialog of the Main scene.
public class OptionTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty data folder with
    /// English as the system language.
    /// </summary>
    public OptionTests() { TestGame.NewInstall(); }

    static COptionDialog OpenOptions()
    {
        // Writes the six-theme purchase info and a zero coin balance before Main loads, as the
        // game itself would have saved them.
        SavedThemes.Save();
        // A play count of 1 marks a returning player; StartTests shows this sends Intro to Main
        // instead of Tutorial.
        PlayerPrefs.SetInt("PlayCount", 1);
        TestGame.Start("Main");
        TestGame.Find<CMainManager>().OnClicked_OpenOptionDialog();
        Engine.Step();
        // Find returns the first COptionDialog on the engine's objects, or null when there is
        // none.
        return TestGame.Find<COptionDialog>();
    }

    [Fact]
    public void LanguageIsTheSavedChoiceElseTheSystemsElseEnglish()
    {
        // Reinstalls with Japanese as the system language; with no saved choice the manager takes
        // the system language, and the Japanese table answers the game-over key.
        TestGame.NewInstall("Japanese");
        Assert.Equal(Language.japanese, CLocalizationManager.Instance.GetCurrentLanguage());
        Assert.Equal("ゲームオーバー", CLocalizationManager.Instance.GetLocString("TEXT_GAMEOVER"));

        // Korean still wins after the restart over the Japanese system language, so with true the
        // choice is saved and a saved choice comes first.
        CLocalizationManager.Instance.SetCurrentLanguageString("korean", true);
        TestGame.Restart();
        Assert.Equal(Language.korean, CLocalizationManager.Instance.GetCurrentLanguage());

        TestGame.NewInstall("French");
        // French yields English, so a system language the manager doesn't know falls back to
        // English, as does an unknown name; an unknown key comes back unchanged as the key itself.
        Assert.Equal(Language.english, CLocalizationManager.Instance.GetCurrentLanguage());
        Assert.Equal(Language.english, CLocalizationManager.Instance.GetLanguageWithString("klingon"));
        Assert.Equal("TEXT_NO_SUCH_KEY", CLocalizationManager.Instance.GetLocString("TEXT_NO_SUCH_KEY"));
    }

    [Fact]
    public void EveryTableHoldsTheSameKeysAndFormatHoles()
    {
        JSON.JSONObject english = Table("english");
        foreach (string strLanguage in new[] { "korean", "japanese" })
        {
            JSON.JSONObject table = Table(strLanguage);
            // Assert.Equal compares the two key sequences element by element, so every table must
            // list the same keys in the same order as English.
            Assert.Equal(english.Select(p => p.Key), table.Select(p => p.Key));
            // Holes sorts the placeholders, so their order within a sentence may differ between
            // languages: "{1} of {0}" and "{0}, {1}" both give "{0,{1".
            foreach (var entry in english)
                Assert.Equal(Holes(entry.Value.Str), Holes(table.GetString(entry.Key)));
        }
        // Keeps an empty or cut-down English table from passing the comparison, since the
        // TEXT_TOWN_NAME_LV11 key must be present.
        Assert.True(english.ContainsKey("TEXT_TOWN_NAME_LV11"));
    }

    static JSON.JSONObject Table(string strLanguage)
    {
        // When the asset is absent, Resources.Load gives null, and reading .text then throws a
        // NullReferenceException.
        return JSON.JSONObject.Parse(((TextAsset)Resources.Load("Localization/" + strLanguage, typeof(TextAsset))).text);
    }

    static string Holes(string str)
    {
        // The pattern takes "{" plus one digit, so "{10}" counts as "{1"; a placeholder used twice
        // appears twice.
        return string.Join(",", System.Text.RegularExpressions.Regex.Matches(str, @"\{\d").Select(m => m.Value).OrderBy(h => h));
    }

    [Fact]
    public void SoundButtonTurnsEffectsOffAndOnAcrossRuns()
    {
        COptionDialog option = OpenOptions();
        Assert.Equal("UI/icon_sound_on", option.m_uiImgSound.sprite.name);

        option.OnClicked_Sound();
        Assert.Equal("UI/icon_sound_off", option.m_uiImgSound.sprite.name);
        // Clearing the log first means the next assert sees only what PlayerEffect logs; with
        // sound off it must log no "[sound]" line.
        TestGame.Log.Clear();
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        Assert.False(TestGame.Logged("[sound]"));

        TestGame.Restart();
        // After the restart the off setting comes back from saved data, and the reopened dialog
        // shows the off icon.
        Assert.False(CMusicManager.Instance.IsSoundOn);
        option = OpenOptions();
        Assert.Equal("UI/icon_sound_off", option.m_uiImgSound.sprite.name);
        option.OnClicked_Sound();
        Assert.Equal("UI/icon_sound_on", option.m_uiImgSound.sprite.name);
        // The click that turns sound back on is itself heard: its button sound is logged through
        // the effect player.
        Assert.True(TestGame.Logged("[sound] Sounds/ButtonClicked"));
    }

    [Fact]
    public void NotificationButtonTurnsTheReminderOffAndOn()
    {
        COptionDialog option = OpenOptions();
        Assert.Equal("UI/icon_noti_on", option.m_uiImgAlarm.sprite.name);

        option.OnClicekd_Alarm();
        Assert.Equal("UI/icon_noti_off", option.m_uiImgAlarm.sprite.name);
        TestGame.Log.Clear();
        // Pausing the application is the moment the come-back reminder gets scheduled; with
        // notifications off the pause logs nothing, and after turning them on the same pause
        // schedules it.
        Engine.SendApplicationPause(true);
        Assert.False(TestGame.Logged("come-back reminder scheduled"));

        option.OnClicekd_Alarm();
        Assert.Equal("UI/icon_noti_on", option.m_uiImgAlarm.sprite.name);
        Engine.SendApplicationPause(true);
        Assert.True(TestGame.Logged("come-back reminder scheduled"));
    }

    [Fact]
    public void ChoosingAnotherLanguageReloadsMainInItAndKeepsIt()
    {
        COptionDialog option = OpenOptions();
        Assert.Equal("UI/icon_flag_en", option.m_uiImgLanguage.sprite.name);
        option.Onclicked_Language();
        CSelectLanguageDialog picker = TestGame.Find<CSelectLanguageDialog>();
        // English is the third button.
        Assert.Equal(picker.m_listLanguageButtons[2].transform.localPosition, picker.m_objSelectedImage.transform.localPosition);

        // Picking Korean only moves the selection marker to the second button; Main does not
        // reload until the picker is closed.
        picker.OnClicked_LanguageButton("korean");
        Assert.Equal(picker.m_listLanguageButtons[1].transform.localPosition, picker.m_objSelectedImage.transform.localPosition);
        option.OnClicked_CloseSelectLanguageDialog();
        // Closing the picker with a different language reloads Main, and 0.1 s of engine time is
        // enough for the build label and the localized title to be Korean.
        Engine.Run(0.1f);

        Assert.Equal("Main", Engine.CurrentScene);
        Assert.Equal("건설", TestGame.Find<CMainManager>().m_objTextBuild.GetComponent<CLayerText>().m_uiText.text);
        Assert.Equal("UI/title_ko", TestGame.Find<CMainManager>().m_uiImgLocalTitle.sprite.name);
        // Restarting and loading Main again shows the choice was saved, not just held in memory.
        TestGame.Restart();
        TestGame.Start("Main");
        Assert.Equal("건설", TestGame.Find<CMainManager>().m_objTextBuild.GetComponent<CLayerText>().m_uiText.text);
    }

    [Fact]
    public void ClosingThePickerWithTheSameLanguageOrNoneOnlyHidesIt()
    {
        COptionDialog option = OpenOptions();
        CMainManager main = TestGame.Find<CMainManager>();
        // The first close comes with no pick at all; the second picks the language already in use.
        // Both must only hide the picker.
        option.Onclicked_Language();
        option.OnClicked_CloseSelectLanguageDialog();
        Assert.False(option.m_objSelectedLanguageDialog.activeSelf);

        option.Onclicked_Language();
        TestGame.Find<CSelectLanguageDialog>().OnClicked_LanguageButton("english");
        option.OnClicked_CloseSelectLanguageDialog();
        Engine.Run(0.1f);
        Assert.False(option.m_objSelectedLanguageDialog.activeSelf);
        // The same CMainManager object before and after proves Main was not reloaded; the
        // localized title image stays hidden, as it is for English.
        Assert.True(main == TestGame.Find<CMainManager>());
        Assert.False(main.m_uiImgLocalTitle.gameObject.activeSelf);
    }
}
