// Starts the game: loads Level_1 and plays it at 60 frames a second from typed commands, one a line:
// press KEY, release KEY, tap KEY, wait SECONDS, click NAME (a UI button of GameCenter), status.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1 / 60f;

    public static void Main()
    {
        Start();
        Run(Console.In);
    }

    public static void Start()
    {
        Engine.Reset();
        Level.Register();
        SceneManager.LoadScene("Level_1");
        Engine.Frame(0);
    }

    public static void Run(TextReader input)
    {
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "press": Keyboard.Press(argument); break;
                case "release": Keyboard.Release(argument); break;
                case "tap":
                    Keyboard.Press(argument);
                    Wait(FrameTime);
                    Keyboard.Release(argument);
                    break;
                case "wait": Wait(float.Parse(argument, CultureInfo.InvariantCulture)); break;
                case "click":
                    var button = typeof(GameCenter).GetMethod("UIFUNCTION_" + argument) ?? typeof(GameCenter).GetMethod(argument);
                    if (button == null || !GameCenter.instance) Console.WriteLine($"no button {argument}");
                    else button.Invoke(GameCenter.instance, null);
                    break;
                case "status": Status(); break;
                case "": break;
                default: Console.WriteLine($"unknown command: {line}"); break;
            }
        }
    }

    public static void Run(string commands) => Run(new StringReader(commands));

    static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameTime) && !Engine.QuitRequested; i++) Engine.Frame(FrameTime);
    }

    static void Status()
    {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, time {Time.time:0.##} s, time scale {Time.timeScale}");
        if (!GameCenter.instance) return;
        foreach (ObjBase player in new ObjBase[] { GameCenter.instance.Player, GameCenter.instance.Player2 })
        {
            var health = player.GetType().GetField("Health", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(player);
            Console.WriteLine($"{player.name} at {player.transform.position}, health {health}, state {player.GetComponent<Animator>().State}" + (player.gameObject.activeSelf ? "" : ", gone"));
        }
        foreach (var thing in UnityEngine.Object.FindObjectsOfType<obstacle>().Cast<ObjBase>().Concat(UnityEngine.Object.FindObjectsOfType<恶魔兽>()))
            Console.WriteLine($"{thing.name} at {thing.transform.position}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
            Console.WriteLine($"text {text.name}: {text.text}");
    }
}
