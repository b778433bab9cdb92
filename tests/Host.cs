using System;
using System.IO;
using UnityEngine;
using Xunit;

// Harmony patches and the stand-ins' object list are process-wide.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly, DisableTestParallelization = true)]

namespace CruiserDisconnectFix.Tests;
/// <summary>
/// The loader's part, done once per test run, and the console on which the game's stand-ins
/// report what was called.
/// </summary>
internal static class Host
{
    internal static readonly Plugin Loaded;

    static Host()
    {
        Loaded = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    internal static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }

        return output.ToString();
    }
}
