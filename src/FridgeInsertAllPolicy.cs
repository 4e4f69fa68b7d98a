/*
 * Walks the source list in place. Each allowed non-null item goes to insert, and insert's return
 * value (null or a leftover) is written back into the same slot.
 */
using System;
using System.Collections.Generic;

namespace VaultOfHolding;

/// <summary>Moves every accepted item from a source inventory into a target.</summary>
internal static class FridgeInsertAllPolicy
{
    public static void Transfer<T>(IList<T?> source, Func<T, bool> isAllowed, Func<T, T?> insert)
        where T : class
    {
        for (int index = 0; index < source.Count; index++)
        {
            T? item = source[index];
            if (item is null || !isAllowed(item))
                continue;

            // The slot is cleared before insert runs and restored if insert throws, so the item
            // stays in the source.
            source[index] = null;
            try
            {
                source[index] = insert(item);
            }
            catch
            {
                source[index] = item;
                throw;
            }
        }
    }
}
