using StardewModdingAPI.Utilities;

namespace VaultOfHolding;

/// <summary>The smart-lock behavior for this particular player and computer.</summary>
public sealed class BulkStorageClientConfig
{
    /// <summary>
    /// Defaults to F on keyboard or Back on a controller.
    /// </summary>
    public KeybindList ToggleSmartLock { get; set; } = KeybindList.Parse("F, ControllerBack");
}
