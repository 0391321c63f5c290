using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Resets the engine, PlayerPrefs and the singletons, then builds scenes through the example's loaders.</summary>
public static class TestHost
{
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
