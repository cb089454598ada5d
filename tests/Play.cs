using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, on a clean engine, and reads what the player sees.</summary>
public static class Play
{
    /// <summary>What the engine printed since the game started (exceptions from scripts included).</summary>
    public static StringWriter Console;

    private static string s_SaveFolder;

    static Play()
    {
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => RemoveSaveFolder();
    }

    /// <summary>A new player: an empty save folder (the last test's is removed), then a fresh run.</summary>
    public static void NewGame()
    {
        RemoveSaveFolder();
        s_SaveFolder = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", s_SaveFolder);
        Restart();
    }

    private static void RemoveSaveFolder()
    {
        if (s_SaveFolder != null && Directory.Exists(s_SaveFolder))
        {
            Directory.Delete(s_SaveFolder, true);
        }
    }

    /// <summary>A fresh run on the same save: the engine and the game's controllers start anew.</summary>
    public static void Restart()
    {
        EngineLoop.Reset();
        foreach (Type type in typeof(UserBaseInfoControl).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(ControlsBase<>)))
        {
            type.BaseType.GetMethod("Depose").Invoke(null, null);
        }
        Console = new StringWriter();
        System.Console.SetOut(Console);
        Scenes.Install();
    }

    /// <summary>Loads a scene and runs its first frames (Awake, Start).</summary>
    public static void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        EngineLoop.Frame();
        EngineLoop.Frame();
    }

    /// <summary>Host commands (see README), one a line; returns what the host printed.</summary>
    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        Program.Run(new StringReader(string.Join("\n", commands)), output);
        return output.ToString();
    }

    public static UserInfo User => ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo;

    public static T Find<T>(string path) where T : Component
    {
        return GameObject.Find(path).GetComponent<T>();
    }

    /// <summary>No script threw since the run started.</summary>
    public static void NoException()
    {
        Assert.DoesNotContain("Exception", Console.ToString());
    }
}
