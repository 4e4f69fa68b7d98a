using StardewModdingAPI.Framework;
using StardewValley;
using StardewValley.Menus;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VaultOfHolding.Tests;

/// <summary>The stand-in SMAPI console with the mod loaded from the test folder once for the run, since Harmony patches are global.</summary>
internal static class Game
{
    public static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "config.json");
    public static readonly SmapiConsole Smapi = Start();

    /// <summary>The container grid of the open menu.</summary>
    public static InventoryMenu Grid => ((ItemGrabMenu)Game1.activeClickableMenu).ItemsToGrabMenu;

    private static SmapiConsole Start()
    {
        File.Delete(ConfigPath);
        return SmapiConsole.Start(AppContext.BaseDirectory);
    }

    /// <summary>Types the lines into the console and returns what they printed.</summary>
    public static string Run(params string[] lines) => Capture(() => Array.ForEach(lines, line => Smapi.Execute(line)));

    /// <summary>Returns what the action printed.</summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new();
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

    /// <summary>Default settings, a 1920x1080 screen and a newly loaded save, then the lines.</summary>
    public static string NewGame(params string[] lines) => Run(new[] { "config reset", "viewport 1920 1080", "load" }.Concat(lines).ToArray());
}
