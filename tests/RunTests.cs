/*
 * End-to-end tests of single runs: each starts the World host, steps through the title and stage
 * select with scripted taps, then drives the runner with touch commands while reading the screen
 * text, played sounds, saved scores and ad state. The static helpers at the top are shared with
 * the marathon tests and look up the handler and the clock text afresh on each read, taking the
 * last match, so they follow scene reloads after retries and stage changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Milarel.LocalSaveData;
using Milarel.LocalSaveData.Data;
using Run.Components.Run;
using Run.Components.Run.Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Wellano;
using Wellano.Ads;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Takes the last object with a RunHandler; throws InvalidOperationException when none is
    /// loaded.
    /// </summary>
    internal static RunHandler Handler => Player.Objects.Select(g => g.GetComponent<RunHandler>()).Last(h => h != null);

    internal static RunPlayer Runner => Handler.Player;

    /// <summary>
    /// Reads the on-screen time with the invariant culture so a "." decimal parses under any
    /// locale; a non-number text throws FormatException.
    /// </summary>
    internal static float Clock => float.Parse(Player.Objects.Last(g => g.name == "TimeLimitText").GetComponent<Text>().text, CultureInfo.InvariantCulture);

    internal static AdmobDomain Ads => (AdmobDomain)Seco.Get<IAdmob>().GetDomain();

    /// <summary>
    /// A substring test on the whole screen dump, so a name that is part of a longer one also
    /// counts.
    /// </summary>
    internal static bool Showing(string name) => Host.Show().Contains(name);

    /// <summary>From a fresh title, through the mode and the stage select, to the run under way.</summary>
    public static void StartStage(string modeButton, string stageButton, Action<UserScore> save = null)
    {
        World.Start();
        if (save != null)
        {
            World.SaveScores(save);
        }
        World.Title();
        World.Do("tap " + modeButton, "wait 0.5", "tap " + stageButton, "wait 1.5");
    }

    /// <summary>
    /// No release follows, so the pad stays held right through the later steps of the test.
    /// </summary>
    internal static void MoveRight() => World.Do("press MoveArea 100 1500", "drag MoveArea 400 1500");

    /// <summary>Runs right, jumps over the enemy and reaches the continue dialog.</summary>
    static void ClearStage1()
    {
        MoveRight();
        World.Until(() => Runner.transform.position.x >= 5.4f);
        World.Do("press JumpArea 900 1500");
        World.Until(() => Showing("ContinueDialogUi"));
    }

    [Fact]
    public void TrialRunClearsTheStageAndSavesANewRecord()
    {
        StartStage("TrialButton", "Stage1");
        Assert.True(Showing("PadController"));
        Assert.True(Clock < 10f);
        // Cleared so the sound checks only see sounds from this run.
        Player.Sounds.Clear();
        ClearStage1();
        Assert.Contains("jump", Player.Sounds);
        Assert.Contains("NewRec", Player.Sounds);
        Assert.Equal(Handler.Stage.FindGoalPosition(), Runner.transform.position);
        var score = SaveData.Load<UserScore>().FindScore(1);
        Assert.True(score.ClearedInTrial);
        Assert.InRange(score.BestTimeInTrial, 2f, 4f);
        var dialog = World.Do("tap CloseFirstButton", "show");
        Assert.Contains("NextStageButton", dialog);
        Assert.Contains("RetryButton", dialog);
        Assert.Contains("FinishButton", dialog);
    }

    [Fact]
    public void TrainingRunShowsElapsedTimeAndSavesUnderTraining()
    {
        StartStage("TrainingButton", "Stage1");
        var elapsed = Clock;
        Assert.InRange(elapsed, 0f, 1f);
        ClearStage1();
        Assert.True(Clock > elapsed);
        var score = SaveData.Load<UserScore>().FindScore(1);
        Assert.True(score.ClearedInTraining);
        Assert.False(score.ClearedInTrial);
        Assert.True(score.BestTimeInTraining > 0f);
    }

    /// <summary>
    /// Cases: dragging right into stage 1's trap or stage 2's fire, dragging left off the ground,
    /// and no move so the time runs out; each names the sound it expects.
    /// </summary>
    [Theory]
    [InlineData("Stage1", 400, "miss")]
    [InlineData("Stage2", 400, "fire")]
    [InlineData("Stage1", -200, "miss")]
    [InlineData("Stage1", null, "Gover")]
    public void TouchingATrapFallingOrRunningOutOfTimeFails(string stage, int? dragX, string sound)
    {
        StartStage("TrialButton", stage);
        Player.Sounds.Clear();
        if (dragX != null)
        {
            World.Do("press MoveArea 100 1500", $"drag MoveArea {dragX} 1500");
        }
        // 12 seconds leaves the timeout case room beyond a 10-second limit.
        World.Until(() => Showing("FailureUi"), 12f);
        Assert.Contains(sound, Player.Sounds);
        World.Until(() => Showing("ContinueDialogUi"));
        // Stage 1 is named TenSeconds01 and has score 1; the only other stage here is Stage2,
        // score 2.
        Assert.Equal(1, SaveData.Load<UserScore>().FindScore(Handler.Stage.name == "TenSeconds01" ? 1 : 2).DeadCountInTrial);
        var dialog = World.Do("tap CloseFirstButton", "show");
        Assert.DoesNotContain("NextStageButton", dialog);
        Assert.Contains("RetryButton", dialog);
    }

    [Fact]
    public void ContinueDialogShowsItsAdsAndGoesOnToNextStageRetryOrFinish()
    {
        StartStage("TrialButton", "Stage1");
        ClearStage1();
        // The first rectangle ad must appear and hide on the first close button; the second one
        // follows.
        World.Until(() => Ads.admobFirstRectangles[0].bannerView.IsShown);
        World.Do("tap CloseFirstButton");
        Assert.False(Ads.admobFirstRectangles[0].bannerView.IsShown);
        World.Until(() => Ads.admobSecondRectangles[0].bannerView.IsShown);

        World.Do("tap NextStageButton", "wait 1.5");
        // Moving on to the next stage raises the ads index to 1; the retry below sets it back to
        // 0.
        Assert.Equal(1, Seco.Get<IGlobalData>().GetAdsIndex());
        Assert.Equal("TenSeconds02", Handler.Stage.name);

        // The pad stays pressed, so each start of stage 2 runs into its fire.
        World.Until(() => Showing("ContinueDialogUi"));
        World.Do("tap CloseFirstButton", "tap RetryButton", "wait 0.5");
        Assert.Equal(Vector3.zero, Runner.transform.position);
        Assert.Equal(0, Seco.Get<IGlobalData>().GetAdsIndex());

        // Ad states are collected on every poll, so Opened counts even if it is over before
        // FirstFailure appears.
        var adStates = new HashSet<AdState>();
        World.Until(() =>
        {
            adStates.Add(Seco.Get<IAdmob>().GetAdStateCurrent());
            return Showing("FirstFailure");
        });
        Assert.Contains(AdState.Opened, adStates);

        World.Do("tap CloseFirstButton", "tap RetryButton");
        World.Until(() => Showing("CloseTrapButton"));
        Assert.True(Ads.admobTrapRectangles[1].bannerView.IsShown);
        World.Do("tap CloseTrapButton", "tap CloseFirstButton", "tap FinishButton");
        // Finish starts the runner's disappearing animation before the stage select comes back.
        Assert.Equal(RunPlayer.AnimationStates.DisAppearance, Runner.AnimationState);
        World.Until(() => Showing("StageSelectUi"));
    }

    [Fact]
    public void NextStageAfterTheLastCourseEndsTheRun()
    {
        StartStage("TrialButton", "Stage3");
        MoveRight();
        MarathonTests.Drive(() => Showing("ContinueDialogUi"));
        World.Do("tap CloseFirstButton", "tap NextStageButton");
        // Next stage after the last course loads no further stage: the runner disappears and the
        // stage select returns once the fade is gone.
        World.Until(() => Runner.AnimationState == RunPlayer.AnimationStates.DisAppearance);
        World.Until(() => Showing("StageSelectUi") && !Showing("FadeImage"));
    }

    [Fact]
    public void PauseFreezesTheRunAndClosesRetriesOrFinishes()
    {
        StartStage("TrialButton", "Stage1");
        MoveRight();
        var bgm = World.Facilitator.GetAudioManager().GetComponent<AudioSource>();
        World.Do("wait 0.2", "tap PauseButton");
        // Pausing stops time and the music; over a one-second wait the runner and the clock stay
        // still.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(bgm.isPlaying);
        var x = Runner.transform.position.x;
        var clock = Clock;
        World.Do("wait 1");
        Assert.Equal(x, Runner.transform.position.x);
        Assert.Equal(clock, Clock);

        World.Do("tap CloseButton", "wait 0.2");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(bgm.isPlaying);
        Assert.True(Runner.transform.position.x > x);

        World.Do("release MoveArea 400 1500", "back");
        Assert.Equal(0f, Time.timeScale);
        World.Do("tap RetryButton", "wait 1.5");
        Assert.Equal(Vector3.zero, Runner.transform.position);
        Assert.True(Clock < 10f);

        World.Do("tap PauseButton", "tap FinishButton");
        World.Until(() => Showing("StageSelectUi"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void OneSecondsStageHasAOneSecondLimit()
    {
        // The one-seconds mode needs the ten-seconds stages saved as cleared before it can start.
        StartStage("OneSecondsRunButton", "Stage1", TitleTests.ClearAllTenSecondsStages);
        Assert.Equal("OneSeconds01", Handler.Stage.name);
        Assert.InRange(Clock, 0.5f, 1f);
        World.Until(() => Showing("FailureUi"), 2f);
    }

    [Fact]
    public void LandingOnTopOfTheGoalClearsTheStage()
    {
        StartStage("OneSecondsRunButton", "Stage1", TitleTests.ClearAllTenSecondsStages);
        // Moves for 0.25 s, jumps, and after 0.9 s lets go of both, landing on top of the goal.
        World.Do("press MoveArea 100 1500", "drag MoveArea 400 1500", "wait 0.25", "press JumpArea 900 1500", "wait 0.9",
            "release MoveArea 400 1500", "release JumpArea 900 1500");
        World.Until(() => Showing("ContinueDialogUi"));
        Assert.Contains("\"CLEAR!\"", Host.Show());
    }
}
