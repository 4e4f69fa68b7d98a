/*
 * Keeps a set of locked item signatures as one newline-separated string. Each call parses that
 * text into an ordinal set and drops malformed lines, so callers keep the text themselves and pass
 * it in every time. Toggle returns the updated text for the caller to store.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VaultOfHolding;

/// <summary>Serializable per-farmer item signatures and their explicit lock toggle.</summary>
internal static class BulkStorageProtectionPolicy
{
    public const string FarmerDataKey = "garnovex.FjordStorage/BulkStorageLocks";

    /// <summary>
    /// The parts are joined by tabs. With item A and quality 2, the signature is "A\t2". Adding
    /// preserved ID P gives "A\tP\t2". A blank preserved ID gives the two-part form.
    /// </summary>
    public static string GetSignature(string qualifiedItemId, int quality, string? preservedItemId = null)
    {
        if (string.IsNullOrWhiteSpace(qualifiedItemId))
            throw new ArgumentException("An item ID is required.", nameof(qualifiedItemId));

        return string.IsNullOrWhiteSpace(preservedItemId)
            ? qualifiedItemId + "\t" + quality
            : qualifiedItemId + "\t" + preservedItemId + "\t" + quality;
    }

    public static bool IsProtected(
        string? serialized,
        string qualifiedItemId,
        int quality,
        string? preservedItemId = null)
    {
        return Parse(serialized).Contains(GetSignature(qualifiedItemId, quality, preservedItemId));
    }

    public static (string Serialized, bool Locked) Toggle(
        string? serialized,
        string qualifiedItemId,
        int quality,
        string? preservedItemId = null)
    {
        HashSet<string> signatures = Parse(serialized);
        string signature = GetSignature(qualifiedItemId, quality, preservedItemId);
        // Toggling a preserved variant first removes the plain signature for the same item and
        // quality.
        if (!string.IsNullOrWhiteSpace(preservedItemId))
            signatures.Remove(GetSignature(qualifiedItemId, quality));

        // Remove returns true when the signature was present, which unlocks the item. Otherwise
        // the signature is added and locked becomes true.
        bool locked = !signatures.Remove(signature);
        if (locked)
            signatures.Add(signature);

        // Ordinal sorting makes the text the same for the same set, whatever the hash order.
        return (string.Join('\n', signatures.OrderBy(value => value, StringComparer.Ordinal)), locked);
    }

    private static HashSet<string> Parse(string? serialized)
    {
        var signatures = new HashSet<string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(serialized))
            return signatures;

        foreach (string signature in serialized.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            int firstTab = signature.IndexOf('\t');
            int lastTab = signature.LastIndexOf('\t');
            // With a single tab, the line is the two-part form. With more tabs, the middle must be
            // non-blank, so "A\t\t2" is dropped. A line must also have a non-empty ID before its
            // first tab and an integer after its last tab.
            bool hasCompleteProvenancePrefix = firstTab == lastTab
                || !string.IsNullOrWhiteSpace(signature[(firstTab + 1)..lastTab]);
            if (firstTab > 0
                && hasCompleteProvenancePrefix
                && int.TryParse(signature[(lastTab + 1)..], out _))
            {
                signatures.Add(signature);
            }
        }

        return signatures;
    }
}
