using System;
using StardewModdingAPI;

namespace VaultOfHolding;

/// <summary>The part of the Generic Mod Config Menu API that this mod uses; SMAPI maps it onto that mod's API.</summary>
public interface IGenericModConfigMenuApi {
    /// <summary>Registers a mod whose config can be edited through the menu.</summary>
    void Register(IManifest mod, Action reset, Action save);

    /// <summary>Adds a section title at the current position in the form.</summary>
    void AddSectionTitle(IManifest mod, Func<string> text, Func<string>? tooltip = null);

    /// <summary>Adds a paragraph of text at the current position in the form.</summary>
    void AddParagraph(IManifest mod, Func<string> text);

    /// <summary>Adds a text option, shown as a dropdown when allowed values are given.</summary>
    void AddTextOption(IManifest mod, Func<string> getValue, Action<string> setValue, Func<string> name, Func<string>? tooltip = null, string[]? allowedValues = null, Func<string, string>? formatAllowedValue = null);

    /// <summary>Adds a checkbox option.</summary>
    void AddBoolOption(IManifest mod, Func<bool> getValue, Action<bool> setValue, Func<string> name, Func<string>? tooltip = null);
}
