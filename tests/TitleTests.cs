/*
 * Boots the game to the title menu through the host's text commands and checks what the title
 * offers. The tests cover the saves written on first start, the menu buttons and their lock
 * markers, and the dialogs for locked modes. They also cover the play-mode settings a menu tap
 * stores, the error dialog for an unreadable save and the title music volume. Each test starts a
 * world whose saves go to a new folder, and may write saves before booting so the title reads
 * them. Host.Show returns a text dump of the screen, which the assertions search for object names
 * and labels.
 */
using System;
using System.IO;
using System.Linq;
using Milarel.Common;
using Milarel.LocalSaveData;
using Milarel.LocalSaveData.Data;
using Milarel.Scene.UnhandledErrorDialogScene;
using UnityEngine;
using UnityEngine.StandIn;
using Wellano;
using Wellano.Ads;
using Xunit;
using static Milarel.Common.MilarelGameFacilitator.PlayModeSettings;

public class TitleTests
{
    /// <summary>
    /// Saves are JSON files named after their type, under the persistent data path that World.Start
    /// points at a new folder for each test.
    /// </summary>
    static string SavePath(string name) => Path.Combine(Application.persistentDataPath, name + ".json");

    /// <summary>
    /// Records a trial clear with a best time of 5 for run stages 1, 2 and 3. The unlock tests
    /// treat this as clearing every ten-seconds stage.
    /// </summary>
    internal static void ClearAllTenSecondsStages(UserScore score)
    {
        for (var id = 1; id <= 3; id++)
        {
            score.UpdateScore(new UserScore.ScoresData { RunStageId = id, ClearedInTrial = true, BestTimeInTrial = 5f });
        }
    }

    [Fact]
    public void StartOpensTheTitleOnceServicesAreReadyAndWritesFreshSaves()
    {
        World.Start();
        Host.Boot();
        World.Frames(1);
        // One frame after boot the global data service is not ready and the title is not drawn
        // yet.
        Assert.False(Seco.Get<IGlobalData>().IsReady());
        Assert.DoesNotContain("TitleUi", Host.Show());

        // On a first start with no saves, reaching the title writes both save files, and the
        // config's BGM volume is 1.
        World.Title();
        Assert.True(File.Exists(SavePath("UserScore")));
        Assert.True(File.Exists(SavePath("UserConfig")));
        Assert.Equal(1f, SaveData.Load<UserConfig>().BgmVolume);
        // The title shows the banner ad by itself, and the test waits for it before reading the
        // menu.
        World.Until(() => ((AdmobDomain)Seco.Get<IAdmob>().GetDomain()).admobBanner.bannerView.IsShown);
        var show = Host.Show();
        foreach (var button in new[] { "TrialButton", "TrainingButton", "MarathonButton", "OneSecondsRunButton", "TenSecondsClockButton", "ConfigButton", "HelpButton" })
        {
            Assert.Contains(button + " [button]", show);
        }
        Assert.DoesNotContain("DebugButton", show);
    }

    [Fact]
    public void LockedModesShowTheirDialogAndTheMenuAnswersAfterOk()
    {
        World.Start();
        World.Title();
        // With no saved scores, a locked mode has a Lock line indented under its button.
        Assert.Contains("OneSecondsRunButton [button]\n    Lock", Host.Show());
        foreach (var button in new[] { "OneSecondsRunButton", "MarathonButton" })
        {
            // Tapping a locked mode opens a message dialog. Sounds are cleared first so that only
            // the OK tap's sounds are compared: one kettei. A tenth of a second after OK, the
            // dialog is gone.
            Assert.Contains("トライアルステージを全てクリアで\\nアンロック", World.Do("tap " + button, "show"));
            Player.Sounds.Clear();
            Assert.DoesNotContain("MessageDialogUI", World.Do("tap OkButton", "wait 0.1", "show"));
            Assert.Equal(new[] { "kettei" }, Player.Sounds);
        }
        // The ten-seconds clock has its own unlock text, tied to the marathon.
        Assert.Contains("マラソンクリアでアンロック", World.Do("tap TenSecondsClockButton", "show"));
        Assert.DoesNotContain("MessageDialogUI", World.Do("tap OkButton", "wait 0.1", "show"));
    }

    [Fact]
    public void ClearingTheStagesAndTheMarathonUnlocksTheirModes()
    {
        World.Start();
        // Clearing the three stages unlocks the one-second run and the marathon, but not the
        // ten-seconds clock.
        World.SaveScores(ClearAllTenSecondsStages);
        World.Title();
        var show = Host.Show();
        Assert.DoesNotContain("OneSecondsRunButton [button]\n    Lock", show);
        Assert.DoesNotContain("MarathonButton [button]\n    Lock", show);
        Assert.Contains("TenSecondsClockButton [button]\n    Lock", show);

        // A new world means a new save folder, so this save holds only the marathon clear, and
        // that alone unlocks the ten-seconds clock.
        World.Start();
        World.SaveScores(score => score.MarathonScore.Cleared = true);
        World.Title();
        Assert.DoesNotContain("TenSecondsClockButton [button]\n    Lock", Host.Show());
    }

    [Theory]
    [InlineData("TrialButton", PlayModes.Trial, CourseGroups.TenSeconds)]
    [InlineData("TrainingButton", PlayModes.Training, CourseGroups.TenSeconds)]
    [InlineData("OneSecondsRunButton", PlayModes.Trial, CourseGroups.OneSeconds)]
    public void MenuSetsThePlayModeHidesTheBannerAndFadesOutToTheStageSelect(string button, PlayModes playMode, CourseGroups courseGroup)
    {
        World.Start();
        // The stages are cleared first so that the one-second run button is unlocked, and its tap
        // starts the mode rather than a dialog.
        World.SaveScores(ClearAllTenSecondsStages);
        var facilitator = World.Title();
        var banner = ((AdmobDomain)Seco.Get<IAdmob>().GetDomain()).admobBanner.bannerView;
        World.Until(() => banner.IsShown);
        // For every row, the tap stores control type JoyPad2 with the row's play mode and course
        // group, and hides the banner at once. No dialog opens, and the stage select appears after
        // the fade.
        World.Do("tap " + button);
        Assert.Equal(ControllTypes.JoyPad2, facilitator.playModeSettings.ControllType);
        Assert.Equal(playMode, facilitator.playModeSettings.PlayMode);
        Assert.Equal(courseGroup, facilitator.playModeSettings.CourseGroup);
        Assert.False(banner.IsShown);
        Assert.DoesNotContain("MessageDialogUI", World.Do("wait 0.1", "show"));
        World.Until(() => Host.Show().Contains("StageSelectUi"));
    }

    [Fact]
    public void AnUnreadableSaveOpensTheErrorDialogWhichRebootsToTheTitle()
    {
        World.Start();
        // A save that is not valid JSON makes boot show an error dialog with code 1001 and the
        // SaveDataLoadError name.
        File.WriteAllText(SavePath("UserScore"), "{ broken");
        Host.Boot();
        World.Until(() => Host.Show().Contains("MessageDialogUI"));
        var show = Host.Show();
        Assert.Contains("\"Error\"", show);
        Assert.Contains("ErrorCode : 1001", show);
        Assert.Contains("SaveDataLoadError", show);

        // The broken file is deleted before the curtain is tapped, so the reboot that follows
        // reaches the title.
        File.Delete(SavePath("UserScore"));
        World.Do("tap BlackCurtain");
        World.Until(() => Host.Show().Contains("TrialButton"));

        // Opening the unhandled-error scene directly with an exception shows a dash for the code,
        // followed by the exception's message.
        World.Facilitator.StartScene(UnhandledErrorDialogScene.ScenePrefabPath, new InvalidOperationException("boom"));
        World.Frames(1);
        Assert.Contains("ErrorCode : -\\n\\nboom", Host.Show());
    }

    [Fact]
    public void TitleBgmPlaysAtTheSavedVolume()
    {
        World.Start();
        // The config is saved before boot. The title BGM then plays BGM02 at the saved 0.4, and
        // SetBaseBgmVolume changes the playing source's volume at once.
        var config = SaveData.CreateInstance<UserConfig>();
        config.BgmVolume = 0.4f;
        config.SeVolume = 0.5f;
        config.Save();
        var facilitator = World.Title();
        var bgm = facilitator.GetAudioManager().GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying);
        Assert.Equal("BGM02", bgm.clip.name);
        Assert.Equal(0.4f, bgm.volume);
        facilitator.GetAudioManager().SetBaseBgmVolume(0.7f);
        Assert.Equal(0.7f, bgm.volume);
    }
}
