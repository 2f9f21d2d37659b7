// Runs the start with typed commands, in this process, and reads what it prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    // A first start on a new phone: no PlayerPrefs, no ad ready.
    public static void NewPhone()
    {
        PlayerPrefs.DeleteAll();
        AdSDK.stateVideo = AdSDK.stateInterstitial = AdSDK.STATE.Idle;
    }

    public static string Output(Action play)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            play();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // A new start of the game, given these commands.
    public static string Run(params string[] commands) => Output(() => Program.Run(new StringReader(string.Join("\n", commands))));

    // More commands for the game that runs.
    public static string Go(params string[] commands) => Output(() => Array.ForEach(commands, Program.Execute));

    // Each `show` in the output, as its lines `key: value`.
    public static List<Dictionary<string, string>> Shows(string output) =>
        ("\n" + output).Split("\nstate: ").Skip(1).Select(show => ("state: " + show).Split('\n').TakeWhile(l => l.Contains(": "))
            .Select(l => l.Split(": ", 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[1])).ToList();

    public static Dictionary<string, string> Show(params string[] commands) => Shows(Run(commands.Append("show").ToArray())).Last();

    // Taps, left and right in turn, every second: the bird climbs and stays in the game.
    public static string[] Climb(int seconds) =>
        Enumerable.Range(0, seconds).SelectMany(i => new[] { i % 2 == 0 ? "tap left" : "tap right", "wait 0.98" }).ToArray();

    public static string[] Play = { "click menu", "click playClicked", "wait 0.1" };

    public static string[] Round = { "click playClicked", "wait 0.1", "hit WallDown", "wait 0.5" };

    public static float X(string pair) => float.Parse(pair.Split(' ')[0], CultureInfo.InvariantCulture);
    public static float Y(string pair) => float.Parse(pair.Split(' ')[1], CultureInfo.InvariantCulture);
}
