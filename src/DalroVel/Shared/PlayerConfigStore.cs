/*
 * Reads and writes per-player JSON settings in a folder under the game path, through a fake
 * content pack created once per helper. Load writes defaults when the file is missing and returns
 * fresh defaults on any error. Save writes a temporary file and compares it with the current one,
 * ignoring whitespace outside strings. It swaps the new file in only when the content differs.
 * Save errors are logged, not thrown.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using StardewModdingAPI;

namespace DalroVel.Shared;

/// <summary>Creates or loads settings that are semantically local to the current player.</summary>
internal static class PlayerConfigStore
{
    private const string DirectoryName = "ConfigFiles-v2";
    /// <summary>
    /// A weak table keyed on the helper gives each helper one lazily built pack, which doesn't
    /// outlive the helper.
    /// </summary>
    private static readonly ConditionalWeakTable<IModHelper, Lazy<IContentPack>> Stores = new();

    public static T Load<T>(IModHelper helper, IMonitor monitor, string fileName)
        where T : class, new()
    {
        return Load(helper, monitor, fileName, static () => new T());
    }

    public static T Load<T>(IModHelper helper, IMonitor monitor, string fileName, Func<T> readDefaults)
        where T : class
    {
        ValidateFileName(fileName);
        if (readDefaults is null)
            throw new ArgumentNullException(nameof(readDefaults));

        try
        {
            IContentPack store = OpenStore(helper);
            if (store.HasFile(fileName))
                return store.ReadJsonFile<T>(fileName)
                    ?? throw new InvalidDataException($"The player config file is empty: {GetPath(fileName)}");

            string reportedPath = GetPath(fileName);
            T defaults = readDefaults();
            // Defaults are written so the next load finds the file. If the write throws, the catch
            // calls readDefaults a second time.
            store.WriteJsonFile(fileName, defaults);
            monitor.Log($"Created player-only settings at '{reportedPath}'.", LogLevel.Info);
            return defaults;
        }
        catch (Exception ex)
        {
            monitor.Log($"Couldn't load player settings from '{GetPath(fileName)}'; using defaults for this session.\n{ex}", LogLevel.Error);
            return readDefaults();
        }
    }

    public static void Save<T>(IModHelper helper, IMonitor monitor, string fileName, T config)
        where T : class
    {
        ValidateFileName(fileName);

        try
        {
            IContentPack store = OpenStore(helper);
            // A dot prefix and a random hex suffix give each save its own temporary name in the
            // same folder as the target.
            string temporaryFileName = "." + Path.GetFileNameWithoutExtension(fileName) + "." + Guid.NewGuid().ToString("N") + ".json";
            string temporaryPath = GetPath(temporaryFileName);
            string finalPath = GetPath(fileName);
            try
            {
                store.WriteJsonFile(temporaryFileName, config);
                // When the content is unchanged, the existing file is left alone. The finally
                // block still removes the temporary file.
                if (File.Exists(finalPath) && JsonFilesEqual(finalPath, temporaryPath))
                    return;

                if (File.Exists(finalPath))
                    File.Replace(temporaryPath, finalPath, null);
                else
                    File.Move(temporaryPath, finalPath);
            }
            finally
            {
                // After a successful replace or move, the temporary path is gone. It remains only
                // on the early return or on failure.
                if (File.Exists(temporaryPath))
                    File.Delete(temporaryPath);
            }
        }
        catch (Exception ex)
        {
            monitor.Log($"Couldn't save player settings to '{GetPath(fileName)}'.\n{ex}", LogLevel.Error);
        }
    }

    private static bool JsonFilesEqual(string leftPath, string rightPath)
    {
        return string.Equals(
            ReadSignificantJson(leftPath),
            ReadSignificantJson(rightPath),
            StringComparison.Ordinal);
    }

    /// <summary>
    /// Strips whitespace outside string literals, tracking backslash escapes so an escaped quote
    /// doesn't end the string. For example, {"a": "b c"} becomes {"a":"b c"}.
    /// </summary>
    private static string ReadSignificantJson(string path)
    {
        string json = File.ReadAllText(path);
        var builder = new StringBuilder(json.Length);
        bool inString = false;
        bool escaped = false;

        foreach (char character in json)
        {
            if (inString)
            {
                builder.Append(character);
                if (escaped)
                    escaped = false;
                else if (character == '\\')
                    escaped = true;
                else if (character == '"')
                    inString = false;
                continue;
            }

            if (character == '"')
            {
                inString = true;
                builder.Append(character);
            }
            else if (!char.IsWhiteSpace(character))
            {
                builder.Append(character);
            }
        }

        return builder.ToString();
    }

    private static IContentPack OpenStore(IModHelper helper)
    {
        return Stores.GetValue(helper, static owner => new Lazy<IContentPack>(() =>
        {
            string directory = Path.Combine(Constants.GamePath, DirectoryName);
            Directory.CreateDirectory(directory);
            return owner.ContentPacks.CreateFake(directory);
        })).Value;
    }

    private static string GetPath(string fileName)
    {
        return Path.Combine(Constants.GamePath, DirectoryName, fileName);
    }

    private static void ValidateFileName(string fileName)
    {
        // Path.GetFileName must return the name unchanged, so names with directory parts such as
        // "sub/x.json" are rejected.
        if (string.IsNullOrWhiteSpace(fileName)
            || !string.Equals(fileName, Path.GetFileName(fileName), StringComparison.Ordinal)
            || !fileName.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException("Player config names must be simple .json file names.", nameof(fileName));
        }
    }
}
