// Stand-in of SMAPI's mod-facing API (SMAPI is not to be had here): only what the mod uses, and the
// services that the stand-in SMAPI console hands to each mod it loads.
using System.Reflection;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using StardewModdingAPI.Events;

namespace StardewModdingAPI
{
    public enum LogLevel { Trace, Debug, Info, Warn, Error, Alert }

    public enum SButton { None, MouseLeft, ControllerA, ControllerBack, F }

    public static class Context
    {
        /// <summary>Whether a save is loaded and the world is ready.</summary>
        public static bool IsWorldReady { get; set; }

        /// <summary>The split-screen player; there is one screen here.</summary>
        public static int ScreenId => 0;
    }

    public static class Constants
    {
        /// <summary>The game folder: the folder of the program that hosts the mods.</summary>
        public static string GamePath { get; set; } = AppContext.BaseDirectory;
    }

    /// <summary>A mod's manifest.json.</summary>
    public interface IManifest
    {
        string Name { get; }
        string Author { get; }
        string Version { get; }
        string UniqueID { get; }
        string EntryDll { get; }
    }

    public sealed class Manifest : IManifest
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public string Version { get; set; }
        public string UniqueID { get; set; }
        public string EntryDll { get; set; }
    }

    /// <summary>The base class of a mod's entry class.</summary>
    public abstract class Mod
    {
        public IModHelper Helper { get; set; }
        public IMonitor Monitor { get; set; }
        public IManifest ModManifest { get; set; }

        public abstract void Entry(IModHelper helper);

        /// <summary>The API that the mod offers to other mods, if any.</summary>
        public virtual object GetApi() => null;
    }

    public interface IMonitor
    {
        void Log(string message, LogLevel level = LogLevel.Trace);
    }

    /// <summary>Writes a mod's messages to the console; trace messages go only to the log file in SMAPI, so they are left out.</summary>
    public sealed class Monitor : IMonitor
    {
        private readonly string source;

        public Monitor(string source) => this.source = source;

        public void Log(string message, LogLevel level = LogLevel.Trace)
        {
            if (level > LogLevel.Trace)
                Console.WriteLine($"[{level.ToString().ToUpperInvariant()} {this.source}] {message}");
        }
    }

    /// <summary>A folder of JSON files.</summary>
    public interface IContentPack
    {
        bool HasFile(string path);
        T ReadJsonFile<T>(string file) where T : class;
        void WriteJsonFile<T>(string file, T data) where T : class;
    }

    public sealed class ContentPack : IContentPack
    {
        private readonly string directoryPath;

        public ContentPack(string directoryPath) => this.directoryPath = directoryPath;

        public bool HasFile(string path) => File.Exists(Path.Combine(this.directoryPath, path));

        /// <summary>Reads a JSON file of the folder, or null when it is missing.</summary>
        public T ReadJsonFile<T>(string file) where T : class
            => this.HasFile(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(this.directoryPath, file))) : null;

        public void WriteJsonFile<T>(string file, T data) where T : class
            => File.WriteAllText(Path.Combine(this.directoryPath, file), JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    public sealed class ContentPackHelper
    {
        /// <summary>Opens a folder as a content pack that no manifest describes.</summary>
        public IContentPack CreateFake(string directoryPath) => new ContentPack(directoryPath);
    }

    /// <summary>The console commands of every mod.</summary>
    public sealed class CommandHelper
    {
        public readonly Dictionary<string, Action<string, string[]>> Commands = new();

        public CommandHelper Add(string name, string documentation, Action<string, string[]> callback)
        {
            this.Commands.Add(name, callback);
            return this;
        }
    }

    /// <summary>The APIs that the loaded mods offer to each other.</summary>
    public sealed class ModRegistry
    {
        public readonly Dictionary<string, object> Apis = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>Returns the mod's API as the caller's own interface, mapped by member name; null when the mod or its API is missing.</summary>
        public TInterface GetApi<TInterface>(string uniqueID) where TInterface : class
        {
            if (!this.Apis.TryGetValue(uniqueID, out object api) || api == null)
                return null;
            if (api is TInterface typed)
                return typed;
            TInterface proxy = DispatchProxy.Create<TInterface, ApiProxy>();
            ((ApiProxy)(object)proxy).Target = api;
            return proxy;
        }
    }

    /// <summary>Forwards each call on an interface to the API object's method of the same name and parameter count.</summary>
    public class ApiProxy : DispatchProxy
    {
        public object Target;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
            => this.Target.GetType().GetMethods().First(method => method.Name == targetMethod.Name && method.GetParameters().Length == args.Length)
                .Invoke(this.Target, args);
    }

    /// <summary>The cursor's position on screen.</summary>
    public interface ICursorPosition
    {
        Vector2 GetScaledScreenPixels();
    }

    public sealed record CursorPosition(Vector2 ScreenPixels) : ICursorPosition
    {
        public Vector2 GetScaledScreenPixels() => this.ScreenPixels;
    }

    /// <summary>The player's input: the cursor, and the buttons that mods kept from the game.</summary>
    public sealed class InputHelper
    {
        public ICursorPosition Cursor = new CursorPosition(Vector2.Zero);
        public readonly HashSet<SButton> Suppressed = new();

        public ICursorPosition GetCursorPosition() => this.Cursor;

        public void Suppress(SButton button) => this.Suppressed.Add(button);
    }

    public interface IModHelper
    {
        ModEvents Events { get; }
        CommandHelper ConsoleCommands { get; }
        ModRegistry ModRegistry { get; }
        InputHelper Input { get; }
        ContentPackHelper ContentPacks { get; }
        TConfig ReadConfig<TConfig>() where TConfig : class, new();
        void WriteConfig<TConfig>(TConfig config) where TConfig : class, new();
    }

    /// <summary>A mod's helper: the shared services, and the mod's own folder for config.json.</summary>
    public sealed class ModHelper : IModHelper
    {
        private readonly ContentPack folder;

        public ModHelper(string directoryPath, ModEvents events, CommandHelper commands, ModRegistry registry, InputHelper input)
        {
            this.folder = new ContentPack(directoryPath);
            (this.Events, this.ConsoleCommands, this.ModRegistry, this.Input) = (events, commands, registry, input);
        }

        public ModEvents Events { get; }
        public CommandHelper ConsoleCommands { get; }
        public ModRegistry ModRegistry { get; }
        public InputHelper Input { get; }
        public ContentPackHelper ContentPacks { get; } = new();

        /// <summary>Reads config.json, or the defaults when it is missing, and writes it back so that the file holds every field.</summary>
        public TConfig ReadConfig<TConfig>() where TConfig : class, new()
        {
            TConfig config = this.folder.ReadJsonFile<TConfig>("config.json") ?? new TConfig();
            this.WriteConfig(config);
            return config;
        }

        public void WriteConfig<TConfig>(TConfig config) where TConfig : class, new() => this.folder.WriteJsonFile("config.json", config);
    }
}

namespace StardewModdingAPI.Utilities
{
    /// <summary>A value kept for each split-screen player.</summary>
    public sealed class PerScreen<T>
    {
        private readonly Func<T> createNewState;
        private readonly Dictionary<int, T> states = new();

        public PerScreen()
            : this(() => default)
        {
        }

        public PerScreen(Func<T> createNewState) => this.createNewState = createNewState;

        public T Value
        {
            get => this.states.TryGetValue(Context.ScreenId, out T value) ? value : this.states[Context.ScreenId] = this.createNewState();
            set => this.states[Context.ScreenId] = value;
        }
    }

    /// <summary>Keybinds such as "F, ControllerBack": any one of them, each a set of buttons joined with '+'.</summary>
    public sealed class KeybindList
    {
        public SButton[][] Keybinds { get; }

        public KeybindList(SButton[][] keybinds) => this.Keybinds = keybinds;

        public static KeybindList Parse(string input)
            => new(input.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(keybind => keybind.Split('+', StringSplitOptions.TrimEntries).Select(button => Enum.Parse<SButton>(button, ignoreCase: true)).ToArray())
                .ToArray());
    }
}
