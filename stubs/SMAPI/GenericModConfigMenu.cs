// Stand-in of the config menu mod (Generic Mod Config Menu), which is not to be had here: it keeps
// what a mod registers, and the console lists, sets, saves and resets options through it.
namespace StardewModdingAPI.Framework;

/// <summary>The config menu mod's API, as other mods call it.</summary>
public sealed class GenericModConfigMenuApi
{
    /// <summary>A form entry: a section title, a paragraph, or an option with its value as text.</summary>
    public sealed record Entry(string Kind, Func<string> Text, Func<string> GetValue = null, Action<string> SetValue = null, string[] AllowedValues = null, Func<string, string> FormatValue = null);

    public readonly List<Entry> Entries = new();
    public Action Reset;
    public Action Save;

    public void Register(IManifest mod, Action reset, Action save) => (this.Reset, this.Save) = (reset, save);

    public void AddSectionTitle(IManifest mod, Func<string> text, Func<string> tooltip = null) => this.Entries.Add(new("section", text));

    public void AddParagraph(IManifest mod, Func<string> text) => this.Entries.Add(new("paragraph", text));

    public void AddTextOption(IManifest mod, Func<string> getValue, Action<string> setValue, Func<string> name, Func<string> tooltip = null, string[] allowedValues = null, Func<string, string> formatAllowedValue = null)
        => this.Entries.Add(new("option", name, getValue, setValue, allowedValues, formatAllowedValue));

    public void AddBoolOption(IManifest mod, Func<bool> getValue, Action<bool> setValue, Func<string> name, Func<string> tooltip = null)
        => this.Entries.Add(new("option", name, () => getValue().ToString(), value => setValue(bool.Parse(value)), new[] { "True", "False" }));

    /// <summary>The options alone, in form order; the console numbers them from 1.</summary>
    public List<Entry> Options => this.Entries.Where(entry => entry.Kind == "option").ToList();
}
