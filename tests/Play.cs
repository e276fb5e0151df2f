using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host as a player would, with its own save folder, and reads what it prints.
/// </summary>
public sealed class Play : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Play(int unlocked = 0)
    {
        Directory.CreateDirectory(Folder);
        Application.persistentDataPath = Folder;
        if (unlocked > 0)
        {
            PlayerPrefs.SetInt("CurrentLevel", unlocked);
        }
        Console.SetOut(output);
        Host.Start();
    }

    // Runs the commands and gives what was printed since the last call.
    public string Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line);
        }
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    public void Restart()
    {
        Host.Start();
    }

    // Through the menu: the start button, the tower dragged until the level's icon is on the
    // screen, then the icon; the intro is skipped.
    public string OpenLevel(int level, bool skip = true)
    {
        Run("wait 5", "tap 0 -1", "wait 9");
        Transform icon = LevelIcon.LevelIconList.First(i => i.Level == level).Center.transform;
        if (icon.position.y < -4)
        {
            Run(FormattableString.Invariant($"drag {-icon.position.y}"));
        }
        string shown = Run(FormattableString.Invariant($"tap {icon.position.x} {icon.position.y}"), "wait 4");
        return shown + (skip ? Run("press Skip", "wait 6") : "");
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Time.deltaTime = 1f / 60;
        Engine.Reset();
        Directory.Delete(Folder, true);
    }
}
