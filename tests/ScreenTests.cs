/*
 * Checks the title-side screens and standalone UI prefabs: help paging, the config screen and its
 * saves, the stopwatch opened by a cleared marathon, and the bindings of debug, dialog and
 * download views. The first three tests run through the World host with scripted taps and compare
 * the text dump of the screen; the last instantiates prefabs directly and fires their buttons
 * through onClick, so no input or scene flow is involved. Saves are written after World.Start and
 * before World.Title so the title sees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milarel.Components.GraphicImage;
using Milarel.LocalSaveData;
using Milarel.LocalSaveData.Data;
using Milarel.UI.Common.Dialog;
using Milarel.UI.DebugScene;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Wellano;
using Wellano.Ads;
using Xunit;
using static Milarel.Components.GraphicImage.EffectiveImage.FilterTypes;

public class ScreenTests
{
    /// <summary>
    /// Picks the last active object with that name; throws InvalidOperationException if none is
    /// active.
    /// </summary>
    static GameObject Active(string name) => Player.Objects.Last(g => g.name == name && g.activeInHierarchy);

    /// <summary>
    /// In the help pager None marks the current page and Gray the others, as the asserts below
    /// show.
    /// </summary>
    static EffectiveImage.FilterTypes[] Dots() =>
        Player.Objects.Where(g => g.name == "PagerDot" && g.activeInHierarchy).Select(g => g.GetComponent<EffectiveImage>().FilterType).ToArray();

    static T View<T>(string name) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(Resources.Load<T>("UI/" + name));

    static void SaveClearedMarathon() => World.SaveScores(score => score.MarathonScore.Cleared = true);

    /// <summary>
    /// Invokes the button's onClick directly, skipping any touch step.
    /// </summary>
    static void Click(Component view, string path) => view.transform.Find(path).GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void HelpPagesThroughItsPagesOverTheTitleAndCloseGivesTheMenuBack()
    {
        World.Start();
        World.Title();
        var banner = ((AdmobDomain)Seco.Get<IAdmob>().GetDomain()).admobBanner.bannerView;
        World.Until(() => banner.IsShown);

        var show = World.Do("tap HelpButton", "wait 0.1", "show");
        // The title banner hides while help is open and comes back when it closes.
        Assert.False(banner.IsShown);
        Assert.Contains("TitleUi", show);
        Assert.Contains("TitleText \"あそびかた\"\n  HelpImage\n  DescriptionText \"パッドで", show);
        // The first page has no Prev button and the last has no Next button.
        Assert.DoesNotContain("PrevButton", show);
        Assert.Equal(new[] { None, Gray, Gray }, Dots());
        var firstImage = Active("HelpImage").GetComponent<Image>().sprite;

        Assert.Contains("TitleText \"ミス\"", World.Do("tap NextButton", "show"));
        Assert.Equal(new[] { Gray, None, Gray }, Dots());
        Assert.NotSame(firstImage, Resources.Load<Sprite>("Help/Help01"));
        show = World.Do("tap NextButton", "show");
        Assert.Contains("TitleText \"モード\"", show);
        Assert.DoesNotContain("NextButton", show);
        Assert.Contains("TitleText \"ミス\"", World.Do("tap PrevButton", "show"));

        show = World.Do("tap CloseButton", "wait 0.1", "show");
        Assert.DoesNotContain("HelpDialogUi", show);
        Assert.True(banner.IsShown);
        // With nothing cleared, the one-seconds button brings up a message dialog instead of a
        // stage.
        Assert.Contains("MessageDialogUI", World.Do("tap OneSecondsRunButton", "show"));
    }

    [Fact]
    public void ConfigSetsTheVolumesAtOnceSavesThemOnBackAndDeletesBothSaves()
    {
        World.Start();
        var config = SaveData.CreateInstance<UserConfig>();
        config.BgmVolume = 0.4f;
        config.SeVolume = 0.5f;
        config.Save();
        SaveClearedMarathon();
        var audio = World.Title().GetAudioManager();
        var show = World.Do("tap ConfigButton", "wait 1", "show");
        // Saved volumes 0.4 and 0.5 appear as slider and number values 40 and 50.
        Assert.Contains("BgmVolumeSlider [slider 40]\n  BgmVolumeNumber \"40\"\n  SeVolumeSlider [slider 50]", show);

        World.Do("slide BgmVolumeSlider 25", "slide SeVolumeSlider 75");
        // Sliding applies the volume to the BGM source and the Se child source at once, before any
        // save.
        Assert.Equal(0.25f, audio.GetComponent<AudioSource>().volume);
        Assert.Equal(0.75f, audio.transform.Find("Se").GetComponent<AudioSource>().volume);
        Assert.Contains("BgmVolumeNumber \"25\"", Host.Show());

        Assert.Contains("TrialButton", World.Do("back", "wait 1", "show"));
        // Player.Reset and a new title check that the back key saved the new volumes.
        Player.Reset();
        audio = World.Title().GetAudioManager();
        show = World.Do("tap ConfigButton", "wait 1", "show");
        Assert.Contains("BgmVolumeSlider [slider 25]\n  BgmVolumeNumber \"25\"\n  SeVolumeSlider [slider 75]", show);

        World.Do("tap DeleteSaveDataButton");
        // After the delete both loads return null; a second later the title shows the clock button
        // locked again and a new config with volume 1 exists.
        Assert.Null(SaveData.Load<UserConfig>());
        Assert.Null(SaveData.Load<UserScore>());
        Assert.Contains("TenSecondsClockButton [button]\n    Lock", World.Do("wait 1", "show"));
        Assert.Equal(1f, SaveData.Load<UserConfig>().BgmVolume);
        Assert.Equal(1f, audio.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void ClearedMarathonOpensTheStopwatchAndTheBackKeyReturnsToTheTitle()
    {
        World.Start();
        SaveClearedMarathon();
        World.Title();
        // The stopwatch scene shows no UI text, so the dump is empty while its object is present.
        Assert.Empty(World.Do("tap TenSecondsClockButton", "wait 1", "show"));
        Assert.Contains("StopwatchScene", Player.Objects.Select(g => g.name));
        Assert.Contains("TrialButton", World.Do("back", "wait 1", "show"));
        Assert.DoesNotContain("StopwatchScene", Player.Objects.Select(g => g.name));
    }

    [Fact]
    public void ViewsBindTheirPrefabs()
    {
        World.Start();
        var clicked = new List<DebugUi.ButtonTypes>();
        var debug = View<DebugUi>("DebugUi");
        debug.OnClickButtonEvent += clicked.Add;
        foreach (var button in new[] { "BackButton", "TrialClearButton", "MarathonClearButton", "DeleteSaveDataButton" })
        {
            Click(debug, button);
        }
        // The four buttons are clicked in enum declaration order, so the events must arrive in
        // that same order.
        Assert.Equal(Enum.GetValues<DebugUi.ButtonTypes>(), clicked);

        var gyro = View<Milarel.UI.GyroDebugScene.GyroDebugUi>("GyroDebugUi");
        Input.gyro.attitude = new Quaternion(1, 2, 3, 4);
        Input.acceleration = new Vector3(1, 2, 3);
        Input.gyro.userAcceleration = new Vector3(4, 5, 6);
        Input.gyro.rotationRateUnbiased = new Vector3(7, 8, 9);
        Click(gyro, "CheckButton");
        // Each reading is printed as comma-separated components followed by two spaces and a
        // newline.
        Assert.Equal("attitude : 1, 2, 3, 4  \nacceleration : 1, 2, 3  \nuserAcceleration : 4, 5, 6  \nrotationRateUnbiased : 7, 8, 9  \n",
            gyro.transform.Find("DebugText").GetComponent<Text>().text);

        var cancelable = View<CancelableMessageDialogUI>("CancelableMessageDialogUI");
        cancelable.Setup("T", "M");
        Assert.True(cancelable.EnableCloseButton);
        Assert.True(cancelable.EnableCancelButton);
        Assert.Equal("T", cancelable.transform.Find("Content/TitleArea/TitleText").GetComponent<Text>().text);
        Assert.Equal("M", cancelable.transform.Find("Content/MessageText").GetComponent<Text>().text);
        var panel = cancelable.transform.Find("UiControlDisablePanel").gameObject;
        Assert.False(panel.activeSelf);
        cancelable.StartControlAllDisable();
        Assert.True(panel.activeSelf);
        cancelable.EndControlAllDisable();
        Assert.False(panel.activeSelf);

        var progress = View<AssetBundleDownloadProgressUI>("AssetBundleDownloadProgressUI");
        var text = progress.transform.Find("DownloadedText").GetComponent<Text>();
        // 512000 and 1024000 bytes are shown as 500 and 1000 KByte, dividing by 1024.
        progress.AcceptDownloadProgress(0.3f, 1, 4, 512000, 1024000);
        Assert.Equal(0.3f, progress.transform.Find("DownloadProgress").localScale.x);
        Assert.Equal(0.5f, progress.transform.Find("DownloadAllProgress").localScale.x);
        Assert.Equal("500 / 1000 KByte", text.text);
        // A negative progress shows as 0, and with no byte totals the text falls back to the file
        // count.
        progress.AcceptDownloadProgress(-1f, 2, 4, 0, 0);
        Assert.Equal(0f, progress.transform.Find("DownloadProgress").localScale.x);
        Assert.Equal(0.5f, progress.transform.Find("DownloadAllProgress").localScale.x);
        Assert.Equal("2 / 4", text.text);

        var message = View<MessageDialogUI>("MessageDialogUI");
        message.Setup("T", "<b>M</b>", false);
        // Passing false to Setup turns off rich text, so the <b> tags are not rendered as bold.
        Assert.False(message.transform.Find("Content/MessageText").GetComponent<Text>().supportRichText);
        var types = new List<DialogUi.ButtonTypes>();
        message.OnClickButtonEvent += types.Add;
        foreach (var button in new[] { "Content/OkButton", "Content/CloseButtonArea/CloseButton", "Content/CancelButtonArea/CancelButton", "BlackCurtain" })
        {
            Click(message, button);
        }
        // The OK, close and cancel buttons and the black curtain each report their own type, in
        // click order.
        Assert.Equal(new[] { DialogUi.ButtonTypes.Ok, DialogUi.ButtonTypes.Close, DialogUi.ButtonTypes.Cancel, DialogUi.ButtonTypes.BlackCurtain }, types);
    }
}
