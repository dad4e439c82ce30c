using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a fresh Level_1 as the example starts it, driven by typed commands.</summary>
public abstract class Play
{
    protected static GameCenter Center => GameCenter.instance;
    protected static MapSpawn Map => Center.mapSpawn;

    protected Play()
    {
        Out(Program.Start);
    }

    /// <summary>Runs the action and returns what it printed.</summary>
    protected static string Out(Action action)
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    protected static string Run(string commands) => Out(() => Program.Run(commands));

    protected static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    protected static string State(Component c) => c.GetComponent<Animator>().State;

    protected static GameObject Ui(string name) => Center.UI_Init.Find(g => g.name == name);

    protected static string Text(string name) => Ui(name).GetComponent<TMPro.TMP_Text>().text;

    /// <summary>Leaves only the named obstacle in MapSpawn's inspector list.</summary>
    protected static void Only(string obstacleName) => Map.obstacle.RemoveAll(o => o.name != obstacleName);

    /// <summary>Water only, so the song passes untouched and the second stage has begun.</summary>
    protected static void SecondStage()
    {
        Only("水");
        Run("wait 13");
    }
}
