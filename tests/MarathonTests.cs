/*
 * Drives the marathon mode through the World host and checks its screens, the clock shared across
 * courses and the saved marathon score; a second group starts run scenes directly to test gyro and
 * joypad control. Helpers imported from RunTests read the current handler, runner and clock, and
 * each test begins with World.Start. Drive is the shared autopilot: with the pad already held
 * right, it jumps ahead of each listed obstacle until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milarel.Common;
using Milarel.LocalMasterData;
using Milarel.LocalSaveData;
using Milarel.LocalSaveData.Data;
using Milarel.Scene.RunScene;
using Xunit;
using static Milarel.Common.MilarelGameFacilitator.PlayModeSettings;
using static RunTests;

public class MarathonTests
{
    /// <summary>Where each marathon course wants a jump: its traps and its gap.</summary>
    static readonly Dictionary<string, float[]> Obstacles = new Dictionary<string, float[]>
    {
        ["TenSeconds01"] = new[] { 8f },
        ["TenSeconds02"] = new[] { 5f, 11.5f },
        ["TenSeconds03"] = new[] { 7f, 14f, 21f },
    };

    static void StartMarathon(Action<UserScore> save)
    {
        World.Start();
        World.SaveScores(save);
        World.Title();
        World.Do("tap MarathonButton", "wait 0.5");
    }

    /// <summary>With the pad held right, jumps before each obstacle of the course until the condition holds.</summary>
    internal static void Drive(Func<bool> until) => World.Until(() =>
    {
        if (until())
        {
            return true;
        }
        var x = Runner.transform.position.x;
        // Jumps only on the ground and only when an obstacle lies 1.8 to 2.6 ahead: at x 5.8 the
        // trap at 8 is 2.2 away and triggers a jump, at x 5.0 it is 3.0 away and does not. A stage
        // name missing from Obstacles throws KeyNotFoundException here.
        if (!Runner.IsOnAir && Obstacles[Handler.Stage.name].Any(o => o - x >= 1.8f && o - x <= 2.6f))
        {
            // Releasing first makes the press a new touch, so a jump starts even while the
            // previous press is still held.
            World.Do("release JumpArea 900 1500", "press JumpArea 900 1500");
        }
        return false;
    }, 30f);

    static void PlayToStage2()
    {
        StartMarathon(TitleTests.ClearAllTenSecondsStages);
        World.Do("tap PlayButton", "wait 1.5");
        Assert.Equal("TenSeconds01", Handler.Stage.name);
        MoveRight();
        // Returns once stage 2 is loaded and the runner is past x 1, with the pad still held
        // right.
        Drive(() => Handler.Stage.name == "TenSeconds02" && Runner.transform.position.x > 1f);
    }

    [Fact]
    public void DetailShowsTheCappedScoresAndTheCourses()
    {
        StartMarathon(score =>
        {
            TitleTests.ClearAllTenSecondsStages(score);
            // Values far above the display cap, so the detail screen must limit them to 9999.99
            // and 9999.
            score.MarathonScore = new UserScore.MarathonScoreData { Cleared = true, BestTime = 12345f, DeadCount = 12345 };
        });
        var show = Host.Show();
        Assert.Contains("BestTimeText \"9999.99 seconds\"", show);
        Assert.Contains("DeadCountText \"9999\"", show);
        Assert.Contains("ClearedImage", show);
        Assert.Contains("DescriptionText \"COURSE 1~3を連結プレイ!\"", show);
        World.Do("tap BackButton");
        World.Until(() => Showing("TitleUi"));

        StartMarathon(TitleTests.ClearAllTenSecondsStages);
        show = Host.Show();
        Assert.Contains("BestTimeText \"-\"", show);
        Assert.DoesNotContain("ClearedImage", show);
    }

    [Fact]
    public void MarathonRunsTheCoursesInTurnWithTheTimeCarriedOver()
    {
        PlayToStage2();
        // The clock is already past 2 at the start of stage 2, so time from stage 1 is carried
        // over rather than reset.
        Assert.True(Clock > 2f);

        // Without jumping, stage 2's fire fails the run, which restarts the same stage.
        World.Until(() => Showing("FailureUi"));
        var failedAt = Clock;
        World.Until(() => Runner.AnimationState == Run.Components.Run.Player.RunPlayer.AnimationStates.Idle && Runner.transform.position.x > 0f);
        Assert.Equal("TenSeconds02", Handler.Stage.name);
        Assert.True(Clock >= failedAt);
        Assert.Equal(1, SaveData.Load<UserScore>().MarathonScore.DeadCount);

        var sawNewRecord = false;
        // The |= keeps sawNewRecord true once NewRecordUi has appeared, so the loop ends only when
        // that screen has been seen and the detail screen is showing.
        Drive(() => (sawNewRecord |= Showing("NewRecordUi")) && Showing("MarathonDetailUi"));
        var marathon = SaveData.Load<UserScore>().MarathonScore;
        Assert.True(marathon.Cleared);
        Assert.True(marathon.BestTime > failedAt);
    }

    [Fact]
    public void PauseRetryRestartsTheMarathonAndFinishReturnsToTheDetail()
    {
        PlayToStage2();
        World.Do("tap PauseButton", "tap RetryButton", "wait 1.5");
        Assert.Equal("TenSeconds01", Handler.Stage.name);
        // Retry goes back to the first course with the clock near zero, not to stage 2 with the
        // carried time.
        Assert.InRange(Clock, 0f, 0.5f);
        World.Do("tap PauseButton", "tap FinishButton");
        World.Until(() => Showing("MarathonDetailUi"));
    }

    static Func<float> StartRun(ControllTypes controllType)
    {
        World.Start();
        var facilitator = World.Title();
        // Sets the control type and training mode directly and starts the run scene on the first
        // marathon stage, skipping the title menus.
        facilitator.playModeSettings = new MilarelGameFacilitator.PlayModeSettings { ControllType = controllType, PlayMode = PlayModes.Training };
        facilitator.StartScene(RunScene.ScenePrefabPath, new RunScene.SceneParameter { StageData = RunStageTable.FindFirstMarathonStage() });
        World.Do("wait 1.5");
        return () => Runner.transform.position.x;
    }

    [Fact]
    public void GyroTiltMovesTheRunnerAndResetLevelsIt()
    {
        var x = StartRun(ControllTypes.Gyro);
        Assert.True(Showing("GyroController"));
        World.Do("tilt 0.5 -0.866 0", "wait 0.2");
        var right = x();
        Assert.True(right > 0.5f);
        World.Do("tilt -0.5 -0.866 0", "wait 0.2");
        Assert.True(x() < right);
        World.Do("tilt 0.1 -0.995 0", "wait 0.1");
        var level = x();
        World.Do("wait 0.2");
        // At this small tilt the runner stops moving, which gives the level reading for the later
        // checks.
        Assert.Equal(level, x());

        // Reset takes the current tilt as level, so the 0.5 tilt that moved the runner before now
        // leaves x unchanged.
        World.Do("tilt 0.5 -0.866 0", "tap ResetButton", "wait 0.2");
        Assert.Equal(level, x());
        World.Do("press JumpArea 900 1500", "tilt 1 0 0", "wait 0.05");
        Assert.True(Runner.IsOnAir);
        Assert.Equal(2f, Runner.AdditionalMovingDirectionX);

        // Back to level in the air, then a new start at another tilt takes that tilt as level.
        World.Do("tilt 0.5 -0.866 0", "release JumpArea 900 1500", "wait 1", "tilt 0.7 -0.7 0", "tap PauseButton", "tap RetryButton", "wait 2");
        Assert.Equal(0f, x());
    }

    [Fact]
    public void GyroRunnerStopsOnceTheRunEnds()
    {
        var x = StartRun(ControllTypes.Gyro);
        World.Do("tilt -0.5 -0.866 0", "wait 0.2", "press JumpArea 900 1500", "tilt -1 0 0");
        World.Until(() => Showing("FailureUi"));
        var stopped = x();
        World.Do("wait 0.5");
        Assert.Equal(stopped, x());
    }

    [Fact]
    public void JoyPadPushStartsAMoveAndTheStickSteersInTheAir()
    {
        var x = StartRun(ControllTypes.JoyPad);
        World.Do("press MoveArea 500 1500", "drag MoveArea 520 1500", "wait 0.5");
        // A 20-pixel push right starts a move of about 3 units over 0.5 seconds.
        Assert.InRange(x(), 2.9f, 3.1f);
        World.Do("release MoveArea 520 1500", "wait 0.1");
        var stopped = x();
        World.Do("wait 0.2");
        Assert.Equal(stopped, x());
        World.Do("press MoveArea 500 1500", "drag MoveArea 400 1500", "wait 0.2");
        Assert.True(x() < stopped);

        World.Do("drag MoveArea 550 1500", "press JumpArea 900 1500", "wait 0.1");
        var inAir = x();
        World.Do("wait 0.1");
        Assert.True(Runner.IsOnAir);
        // Held right while airborne, the runner covers 0.28 to 0.32 in 0.1 seconds.
        Assert.InRange(x() - inAir, 0.28f, 0.32f);
    }
}
