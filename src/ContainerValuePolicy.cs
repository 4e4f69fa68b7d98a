/*
 * Pure helpers decide whether a menu counts as shipping. They turn a saturating, never-negative
 * sum of stack values into a label and a screen rectangle above the menu. Nothing is kept between
 * calls.
 */
using System;
using System.Collections.Generic;

namespace VaultOfHolding;

/// <summary>Decides when the total value of shipping containers should be displayed.</summary>
internal static class ContainerValuePolicy
{
    public static bool IsShippingInventory(bool nativeShippingMenu, bool usesCanonicalShippingInventory)
    {
        return nativeShippingMenu || usesCanonicalShippingInventory;
    }

    public static string FormatLabel(long value, bool shippingBin)
    {
        // A negative total shows as 0, and N0 adds the current culture's group separators.
        return $"{(shippingBin ? "Shipping" : "Contents")} value: {Math.Max(0, value):N0}g";
    }

    /// <summary>Computes a viewport-clamped plaque aligned directly above a menu's right edge.</summary>
    public static (int X, int Y, int Width, int Height) GetPlaqueBounds(
        int inventoryRight,
        int inventoryTop,
        float labelWidth,
        float labelHeight,
        int viewportWidth)
    {
        // Take a 100.2-wide label in a 1280 viewport. The width is 101+24=125, and with
        // inventoryRight 900, x is 775, inside the clamp range 4..1151.
        int width = Math.Min(Math.Max(1, viewportWidth - 8), (int)Math.Ceiling(labelWidth) + 24);
        int height = (int)Math.Ceiling(labelHeight) + 8;
        int x = Math.Clamp(inventoryRight - width, 4, Math.Max(4, viewportWidth - width - 4));
        int y = Math.Max(4, inventoryTop - height);
        return (x, y, width, height);
    }

    public static long Calculate<T>(IEnumerable<T> items, Func<T, long> getStackValue)
        where T : class
    {
        long total = 0;
        foreach (T? item in items)
        {
            if (item is null)
                continue;

            long stackValue = Math.Max(0, getStackValue(item));
            // Comparing with the remaining headroom before adding saturates the sum at
            // long.MaxValue instead of wrapping.
            if (stackValue > long.MaxValue - total)
                return long.MaxValue;

            total += stackValue;
        }

        return total;
    }
}
