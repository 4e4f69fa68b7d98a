/*
 * Checks the responsive storage-menu layout math against fixed test viewports and the live UI
 * viewport, and reports the result as a string map. ValidateResponsiveLayout runs Fits over six
 * fixed chest and fridge cases, computes live capacities from the config and Game1.uiViewport, and
 * folds everything into one PASSED or FAILED state. Both helpers compute columns before rows,
 * because the row calculation takes the computed column count.
 */
using System.Collections.Generic;
using StardewValley;

namespace VaultOfHolding
{
    public sealed class VaultOfHoldingApi
    {
        public IDictionary<string, string> ValidateResponsiveLayout()
        {
            bool wide = Fits(1920, 1080, 19, 5, 19);
            bool scaled = Fits(1365, 768, 19, 5, 17);
            bool compact = Fits(1024, 640, 19, 5, 12);
            bool wideFridge = Fits(1920, 1080, 21, 3, 21);
            bool scaledFridge = Fits(1365, 768, 21, 3, 17);
            bool compactFridge = Fits(1024, 640, 21, 3, 12);
            int liveCapacity = BigStoneChestScrollManager.GetResponsiveVisibleCapacity(
                ModEntry.Config.ChestColumns,
                ModEntry.Config.ChestVisibleRows,
                Game1.uiViewport.Width,
                Game1.uiViewport.Height);
            int liveFridgeCapacity = BigStoneChestScrollManager.GetResponsiveVisibleCapacity(
                ModEntry.Config.FridgeColumns,
                ModEntry.Config.FridgeVisibleRows,
                Game1.uiViewport.Width,
                Game1.uiViewport.Height);
            // Each live capacity must be positive and divisible by 3 or 5. For example, 12 columns
            // by 5 rows gives 60, which passes.
            bool liveExpandable = liveCapacity > 0 && liveFridgeCapacity > 0
                && (liveCapacity % 3 == 0 || liveCapacity % 5 == 0)
                && (liveFridgeCapacity % 3 == 0 || liveFridgeCapacity % 5 == 0);
            // The state is FAILED if any single check fails, but the per-case descriptions and
            // live capacities are returned either way to show which layout went wrong.
            bool passed = wide && scaled && compact && wideFridge && scaledFridge && compactFridge && liveExpandable;
            return new Dictionary<string, string>
            {
                ["State"] = passed ? "PASSED" : "FAILED",
                ["WideLayout"] = Describe(1920, 1080, 19, 5),
                ["ScaledLayout"] = Describe(1365, 768, 19, 5),
                ["CompactLayout"] = Describe(1024, 640, 19, 5),
                ["WideFridgeLayout"] = Describe(1920, 1080, 21, 3),
                ["ScaledFridgeLayout"] = Describe(1365, 768, 21, 3),
                ["CompactFridgeLayout"] = Describe(1024, 640, 21, 3),
                ["LiveChestCapacity"] = liveCapacity.ToString(),
                ["LiveFridgeCapacity"] = liveFridgeCapacity.ToString(),
                ["Message"] = passed
                    ? "Storage menus cap their columns to the UI-scaled viewport and fall back to Stardew's native compact row layout."
                    : "Responsive storage layout calculations did not stay within the tested viewport bounds."
            };
        }

        private static bool Fits(int width, int height, int preferredColumns, int preferredRows, int expectedMaximumColumns)
        {
            int columns = BigStoneChestScrollManager.GetResponsiveColumns(preferredColumns, width);
            int rows = BigStoneChestScrollManager.GetResponsiveRows(preferredRows, columns, height);
            int capacity = BigStoneChestScrollManager.GetResponsiveVisibleCapacity(preferredColumns, preferredRows, width, height);
            // Capacity must equal columns times rows, so the combined capacity helper has to agree
            // with the separate column and row helpers. The width test allows 64 pixels per column
            // plus 224 more. For example, 12 columns at width 1024 needs 12*64+224 = 992, which
            // fits.
            return columns <= expectedMaximumColumns
                && capacity == columns * rows
                && columns * 64 + 224 <= width
                && (rows == 3 || rows == 5);
        }

        private static string Describe(int width, int height, int preferredColumns, int preferredRows)
        {
            int columns = BigStoneChestScrollManager.GetResponsiveColumns(preferredColumns, width);
            int rows = BigStoneChestScrollManager.GetResponsiveRows(preferredRows, columns, height);
            return $"{columns}x{rows} at {width}x{height}";
        }
    }
}
