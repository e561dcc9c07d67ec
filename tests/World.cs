using System;
using System.Collections;
using System.IO;
using System.Linq;
using Milarel.Common;
using Milarel.LocalSaveData;
using Milarel.LocalSaveData.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the stand-in world: a fresh start per test, frames, and waits.</summary>
static class World
{
    public const float FrameSeconds = 1f / 60f;

    /// <summary>Destroys everything from the last test and points the saves at a new folder.</summary>
    public static void Start()
    {
        Player.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "milarel-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    /// <summary>Writes a score save made by the change, as the game would have saved it.</summary>
    public static void SaveScores(Action<UserScore> change)
    {
        var score = SaveData.CreateInstance<UserScore>();
        change(score);
        score.Save();
    }

    /// <summary>Boots as the host does and runs until the title menu is on screen.</summary>
    public static MilarelGameFacilitator Title()
    {
        Host.Boot();
        Until(() => Host.Show().Contains("TrialButton"));
        return Facilitator;
    }

    public static MilarelGameFacilitator Facilitator => Player.Objects.Select(g => g.GetComponent<MilarelGameFacilitator>()).First(f => f != null);

    /// <summary>Runs host commands, one a line, and gives back what they print.</summary>
    public static string Do(params string[] commands) => string.Concat(commands.Select(Host.Execute));

    public static void Frames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            Player.Frame(FrameSeconds);
        }
    }

    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / FrameSeconds));

    /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds = 10f, int sleepMilliseconds = 0)
    {
        for (var elapsed = 0f; !condition(); elapsed += FrameSeconds)
        {
            Assert.True(elapsed < seconds, "timed out waiting");
            Player.Frame(FrameSeconds);
            if (sleepMilliseconds > 0)
            {
                System.Threading.Thread.Sleep(sleepMilliseconds);
            }
        }
    }

    /// <summary>Runs the routine as a coroutine on a new object, for yield instructions under test.</summary>
    public static MonoBehaviour Run(IEnumerator routine)
    {
        var host = new GameObject("TestCoroutine").AddComponent<CoroutineHost>();
        host.StartCoroutine(routine);
        return host;
    }

    public class CoroutineHost : MonoBehaviour
    {
    }
}
