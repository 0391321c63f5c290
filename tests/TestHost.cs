using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Resets the engine, PlayerPrefs and the singletons, then builds scenes through the example's loaders.</summary>
public static class TestHost
{
    // Set before any request of this process: the client's HttpClient reads it once.
    static TestHost()
    {
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + RewardsServerProcess.Port);
    }

    public static string ResourcesPath(string file)
    {
        return Path.Combine(Application.dataPath, "Scripts", "GameData", "Resources", file);
    }

    public static void Reset()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "stoneblast-tests", Guid.NewGuid() + ".json");
        foreach (Assembly a in new[] { typeof(GameMain).Assembly })
            foreach (Type t in a.GetTypes())
                if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>))
                    t.BaseType.GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Host.RegisterScenes();
    }

    /// <summary>A fresh main scene, run until the first tower has risen and its obstacles are up.</summary>
    public static void StartMain()
    {
        Reset();
        Engine.LoadScene("SBMainScene");
        Host.Wait(4);
    }
}

public static class Play
{
    public static StoneBlast.StoneBlastGameManager Game { get { return Singleton<StoneBlast.StoneBlastGameManager>.Instance; } }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Execute(line);
    }

    /// <summary>How many handlers the owner's event holds.</summary>
    public static int Handlers(object owner, string eventName)
    {
        Delegate handlers = (Delegate)owner.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        return handlers == null ? 0 : handlers.GetInvocationList().Length;
    }

    /// <summary>The text of the active Text or TextMesh with that object name, or null.</summary>
    public static string Text(string name)
    {
        string line = Host.Show().FirstOrDefault(s => s.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2).Trim();
    }

    /// <summary>Fires at every stone left on the current stage, then at its coin, and waits for the next tower.</summary>
    public static void ClearStage()
    {
        Run("fire " + Game.CurrentLevelBuildData.StoneArrangements[Game.CurrentStage].Stones.Count + " Stone", "fire 1 Coin", "wait 5");
    }

    /// <summary>Clears every stage, then fires at the chest until it opens; the passed view follows in about 3 s.</summary>
    public static void PassLevel()
    {
        while (!Game.IsCurrentBossStage()) ClearStage();
        Run("fire " + Game.CurrentLevelBuildData.StoneArrangements[Game.CurrentStage].Stones.Count + " Stone",
            "fire " + Game.GamePlayData.lifeConfig.chest + " Chest", "wait 1");
    }
}
