// Runs the start with typed commands, in this process, and reads what it prints.
using System;
using System.Collections.Generic;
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

    public static string Run(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Program.Run(new StringReader(string.Join("\n", commands)));
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Each `show` in the output, as its lines `key: value`.
    public static List<Dictionary<string, string>> Shows(string output) =>
        output.Split("\nstate: ").Skip(1).Select(show => ("state: " + show).Split('\n').TakeWhile(l => l.Contains(": "))
            .Select(l => l.Split(": ", 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[1])).ToList();

    public static Dictionary<string, string> Show(params string[] commands) => Shows(Run(commands.Append("show").ToArray())).Last();

    // Taps, alternately left and right, every second: the bird climbs and stays in the game.
    public static string[] Climb(int seconds) =>
        Enumerable.Range(0, seconds).SelectMany(i => new[] { i % 2 == 0 ? "tap left" : "tap right", "wait 0.98" }).ToArray();

    public static float Y(string pair) => float.Parse(pair.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture);
}
