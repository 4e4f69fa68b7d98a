using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HarmonyLib;
using StardewValley;
using StardewValley.Menus;
using StardewValley.Objects;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewModdingAPI.Utilities;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace VaultOfHolding
{
    // ==========================================
    // CONFIG CLASS
    // ==========================================
    public class ModConfig
    {
        // ── Big Stone Chest ──────────────────────────────────
        /// <summary>Columns in the vault window. Default 19.</summary>
        public int ChestColumns { get; set; } = 19;
        /// <summary>Rows visible at once. Default 5.</summary>
        public int ChestVisibleRows { get; set; } = 5;
        /// <summary>Extra hidden rows you can scroll to. Default 4.</summary>
        public int ChestHiddenRows { get; set; } = 4;

        // ── Kitchen Fridge ───────────────────────────────────
        /// <summary>Columns in the fridge window. Default 19.</summary>
        public int FridgeColumns { get; set; } = 19;
        /// <summary>Rows visible at once. Default 5.</summary>
        public int FridgeVisibleRows { get; set; } = 5;
        /// <summary>Extra hidden rows. Default 100.</summary>
        public int FridgeHiddenRows { get; set; } = 100;
        public bool AllowFlowers { get; set; } = true;
        public bool AllowFruits { get; set; } = true;
        public bool AllowVegetables { get; set; } = true;
        public bool AllowArtisanGoods { get; set; } = true;
        public bool AllowCooking { get; set; } = true;
        public bool AllowIngredients { get; set; } = true;
        public bool AllowFish { get; set; } = true;
        public bool AllowEdibleItems { get; set; } = true;
        public bool BlockLegendaryFish { get; set; } = true;
        public bool BlockDinosaurEggs { get; set; } = true;
        public string CustomBlockedItems { get; set; } = "";
        public string CustomAllowedItems { get; set; } = "";
    }

    // ==========================================
    // HARMONY PATCHES
    // ==========================================

    // Big Stone Chest storage increase (19x9 = 171 items)
    [HarmonyPatch(typeof(Chest))]
    [HarmonyPatch("addItem")]
    [HarmonyPatch(new Type[] { typeof(Item) })]
    public class BigStoneChestAddItemPatch
    {
        private const string BIG_STONE_CHEST_ID = "(BC)BigStoneChest";
        private const string MINI_FRIDGE_ID = "(BC)216";

        // Returning the item as the result signals that it was not added; the original method is
        // skipped only in that case.
        public static bool Prefix(Chest __instance, Item item, ref Item __result)
        {

            int capacity;

            if (__instance.QualifiedItemId == BIG_STONE_CHEST_ID)
            {
                // Capacity is visible plus hidden rows times columns. Example with defaults: 19 *
                // (5 + 4) = 171 slots.
                int rows = ModEntry.Config.ChestVisibleRows + ModEntry.Config.ChestHiddenRows;
                capacity = ModEntry.Config.ChestColumns * rows;
            }
            else if (ModEntry.IsKitchenFridge(__instance))
            {
                int rows = ModEntry.Config.FridgeVisibleRows + ModEntry.Config.FridgeHiddenRows;
                capacity = ModEntry.Config.FridgeColumns * rows;
            }
            else
            {
                return true; // not our chest — early exit, no unnecessary computation
            }

            var items = __instance.GetItemsForPlayer();
            // Only non-null slots count, so empty gaps in the list do not count toward the limit.
            int currentCount = items.Count(i => i != null);


            // A full chest still accepts an item that can merge into an existing stack with room
            // left.
            bool canStack = items.Any(stored =>
                stored != null &&
                stored.canStackWith(item) &&
                stored.Stack < stored.maximumStackSize());

            if (currentCount >= capacity && !canStack)
            {
                __result = item; // return item - chest is full for this item
                return false; // skip original method
            }

            return true;
        }
    }

    // GetActualCapacity postfix
    // Reports the configured capacity for the Big Stone Chest and the kitchen fridge.
    [HarmonyPatch(typeof(Chest))]
    [HarmonyPatch("GetActualCapacity")]
    public class BigStoneChestCapacityPatch
    {
        private const string BIG_STONE_CHEST_ID = "(BC)BigStoneChest";
        private const string MINI_FRIDGE_ID = "(BC)216";

        /// <summary>
        /// Runs after the game's own result and overwrites it only for the two enlarged containers.
        /// </summary>
        public static void Postfix(Chest __instance, ref int __result)
        {
            if (__instance.QualifiedItemId == BIG_STONE_CHEST_ID)
            {
                // Must match the capacity computed in the addItem prefix, or the UI and the add
                // limit disagree.
                int rows = ModEntry.Config.ChestVisibleRows + ModEntry.Config.ChestHiddenRows;
                __result = ModEntry.Config.ChestColumns * rows;
            }
            else if (ModEntry.IsKitchenFridge(__instance))
            {
                int rows = ModEntry.Config.FridgeVisibleRows + ModEntry.Config.FridgeHiddenRows;
                __result = ModEntry.Config.FridgeColumns * rows;
            }
        }
    }

    // SMAPI-side scroll state shared with the Harmony draw patches.
    // Uses PerScreen so split-screen co-op keeps per-player offsets.
    public static class BigStoneChestScrollManager
    {
        private static readonly PerScreen<int> Offset = new();
        private static readonly PerScreen<int> Columns = new(); // 0 = inactive
        private const int SlotSize = 64;
        private const int HorizontalChrome = 224; // letter-menu side borders; back button extends past them
        private const int FiveRowMinimumHeight = 720;
        /// <summary>
        /// Each screen gets its own arrow pair; the IDs link up and down to each other for
        /// controller navigation.
        /// </summary>
        private static readonly PerScreen<ClickableTextureComponent> UpArrow = new(() => new ClickableTextureComponent(
            Rectangle.Empty,
            Game1.mouseCursors,
            new Rectangle(421, 459, 11, 12),
            4f)
        { myID = 88421, downNeighborID = 88420 });
        private static readonly PerScreen<ClickableTextureComponent> DownArrow = new(() => new ClickableTextureComponent(
            Rectangle.Empty,
            Game1.mouseCursors,
            new Rectangle(421, 472, 11, 12),
            4f)
        { myID = 88420, upNeighborID = 88421 });

        public static int GetOffset() => Offset.Value;
        public static void SetOffset(int value) => Offset.Value = value;
        public static int GetColumns() => Columns.Value;
        public static void SetColumns(int value) => Columns.Value = value;

        // 224 px of horizontal chrome prevents the Back button from crossing
        // the menu edge. Five rows are only used on tall, wide enough screens.
        public static int GetResponsiveColumns(int preferredColumns, int viewportWidth)
        {
            // Example: a 1280 px wide viewport gives (1280 - 224) / 64 = 16 columns, so a
            // preference of 19 is clamped to 16. At least 3 columns are kept on any width.
            int maxColumns = Math.Max(3, (viewportWidth - HorizontalChrome) / SlotSize);
            return Math.Clamp(preferredColumns, 3, maxColumns);
        }

        public static int GetResponsiveRows(
            int preferredRows,
            int columns,
            int viewportHeight)
        {
            // Only 3 or 5 rows are ever returned. A preference of 4 or more yields 5 rows, but
            // only with at least 14 columns and a viewport at least 720 px tall.
            return preferredRows >= 4 && columns >= 14 && viewportHeight >= FiveRowMinimumHeight
                ? 5
                : 3;
        }

        public static int GetResponsiveVisibleCapacity(
            int preferredColumns,
            int preferredRows,
            int viewportWidth,
            int viewportHeight)
        {
            int columns = GetResponsiveColumns(preferredColumns, viewportWidth);
            int rows = GetResponsiveRows(preferredRows, columns, viewportHeight);
            return columns * rows;
        }

        public static ClickableTextureComponent GetUpArrow() => UpArrow.Value;
        public static ClickableTextureComponent GetDownArrow() => DownArrow.Value;

        public static void Reset()
        {
            Offset.Value = 0;
            // Clearing columns turns off the draw slicing until a container sets them again.
            Columns.Value = 0; // 0 = inactive sentinel
        }

        public static bool IsBigStoneChest(Chest chest) =>
            chest?.QualifiedItemId == "(BC)BigStoneChest";

        /// <summary>
        /// The mini fridge shares the fridge flag, so its ID is excluded to leave it at vanilla
        /// behaviour.
        /// </summary>
        public static bool IsFarmhouseFridge(Chest chest) =>
            chest != null
            && chest.fridge.Value
            && chest.QualifiedItemId != "(BC)216";

        public static bool IsScrollableContainer(Chest chest) =>
            IsBigStoneChest(chest) || IsFarmhouseFridge(chest);
    }

    // InventoryMenu.draw prefix/postfix
    // Slices actualInventory to the current scroll window before each draw frame.
    // name encodes original index so clicks map back to the full list.
    // Passes if Columns==0: handles Inventory and non-container ItemGrab draws safely.
    //
    // NOTE: Only the overload with (SpriteBatch, int, int, int) is patched because
    // InventoryMenu has several overloads of draw and a wildcard would match all of them.
    [HarmonyPatch(typeof(InventoryMenu))]
    [HarmonyPatch("draw")]
    [HarmonyPatch(new Type[] { typeof(SpriteBatch), typeof(int), typeof(int), typeof(int) })]
    public class InventoryMenuDrawPatch
    {
        // Prefix: slice actualInventory to the current scroll window.
        // __state stores the original full list so the postfix can restore it.
        public static void Prefix(InventoryMenu __instance, ref IList<Item> __state)
        {
            // Columns of 0 means no scrollable container is open, so every other inventory draw
            // passes through untouched.
            if (BigStoneChestScrollManager.GetColumns() == 0) return;
            if (Game1.activeClickableMenu is not ItemGrabMenu gm) return;

            // Only scroll the container inventory, leave player inventory untouched.
            InventoryMenu container = gm.ItemsToGrabMenu;
            if (container == null) return;
            if (gm.context is not Chest chest) return;
            // Only the container grid is sliced; the player inventory drawn by the same menu keeps
            // its full list.
            if (__instance != container) return;
            if (!BigStoneChestScrollManager.IsScrollableContainer(chest)) return;

            // __state tells the postfix whether to restore afterwards.
            __state = __instance.actualInventory;

            var full = __instance.actualInventory;
            int columns = BigStoneChestScrollManager.GetColumns();
            // Offsets are counted in items, not rows. Example: 171 items at 19 columns is 9 rows;
            // with 5 visible rows maxOffset is 4, so the offset is clamped to at most 76.
            int maxOffset = (int)Math.Ceiling((double)full.Count / columns) - __instance.rows;
            if (maxOffset <= 0) return;  // nothing to scroll

            // The stored offset is clamped and saved back, so a resize or a shrinking inventory
            // cannot leave it past the last full page.
            int offset = Math.Min(
                Math.Max(0, BigStoneChestScrollManager.GetOffset()),
                maxOffset * columns);
            BigStoneChestScrollManager.SetOffset(offset);

            // Named restore indices map each visible slot back to the full list.
            var sliced = new List<Item>();
            // Take uses the menu capacity, which the constructor transpiler already reduced to the
            // visible grid size.
            sliced.AddRange(full.Skip(offset).Take(__instance.capacity));
            __instance.actualInventory = sliced;

            // Empty or unused slots get int.MaxValue so they can never be read as a real index
            // into the full list.
            string empty = int.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < __instance.inventory.Count; i++)
            {
                // IndexOf returns the first matching position, so each name holds the item's index
                // in the full list, not its visible slot.
                if (i < __instance.actualInventory.Count && __instance.actualInventory[i] is Item item)
                    __instance.inventory[i].name = __state.IndexOf(item).ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                    __instance.inventory[i].name = empty;
            }
        }

        // Postfix: restore the original full list. Skipped if __state is null.
        public static void Postfix(InventoryMenu __instance, ref IList<Item> __state)
        {
            // Restores only when the prefix captured a list and scrolling is still active;
            // otherwise actualInventory is left as drawn.
            if (__state != null && BigStoneChestScrollManager.GetColumns() != 0)
                __instance.actualInventory = __state;
        }
    }

    // ItemGrabMenu constructor transpiler
    // The constructor bakes in capacity via GetActualCapacity(). This transpiler wraps
    // that call with LimitCapacityForUI, which returns the visible grid size for
    // scrollable containers and leaves every other context unchanged.
    // All ItemGrabMenu constructor overloads with a context parameter are patched.
    [HarmonyPatch(typeof(ItemGrabMenu))]
    public class ItemGrabMenuConstructorPatch
    {
        [HarmonyTargetMethods]
        public static IEnumerable<MethodBase> TargetMethods()
        {
            return AccessTools.GetDeclaredConstructors(typeof(ItemGrabMenu));
        }

        [HarmonyTranspiler]
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            // Every GetActualCapacity call in each constructor is wrapped, so all capacity values
            // baked in during construction become the visible size.
            var codes = new List<CodeInstruction>(instructions);
            var parameters = original.GetParameters();
            int contextParameterIndex = -1;
            for (int i = 0; i < parameters.Length; i++)
            {
                // Only a parameter named exactly "context" of type object is used; constructors
                // without one are returned unchanged.
                if (parameters[i].Name == "context" && parameters[i].ParameterType == typeof(object))
                {
                    contextParameterIndex = i;
                    break;
                }
            }
            if (contextParameterIndex == -1)
                return codes; // no context in this constructor, skip

            // Arg 0 is 'this', real parameters start at Arg 1
            for (int i = 0; i < codes.Count; i++)
            {
                if (codes[i].opcode == OpCodes.Callvirt &&
                    codes[i].operand is MethodInfo mi &&
                    mi.Name == "GetActualCapacity")
                {
                    // Stack: [capacity int] to [capacity int, context object]
                    codes.Insert(i + 1,
                        new CodeInstruction(OpCodes.Ldarg_S, (byte)(contextParameterIndex + 1)));
                    // Stack: [capacity int, context object] to [final int]
                    codes.Insert(i + 2,
                        CodeInstruction.Call(typeof(ItemGrabMenuConstructorPatch),
                                             nameof(LimitCapacityForUI)));
                    // Skips the two inserted instructions so the scan resumes after them and never
                    // matches the same call twice.
                    i += 2;
                }
            }
            return codes;
        }

        /// <summary>
        /// Other contexts, including non-chest contexts and mini fridges, keep the capacity the
        /// game computed.
        /// </summary>
        public static int LimitCapacityForUI(int capacity, object context)
        {
            if (context is Chest chest)
            {
                if (chest.QualifiedItemId == "(BC)BigStoneChest")
                {
                    // Visible grid size, fitted to the current viewport.
                    return BigStoneChestScrollManager.GetResponsiveVisibleCapacity(
                        ModEntry.Config.ChestColumns,
                        ModEntry.Config.ChestVisibleRows,
                        Game1.uiViewport.Width,
                        Game1.uiViewport.Height);
                }
                if (chest.fridge.Value && chest.QualifiedItemId != "(BC)216")
                    return BigStoneChestScrollManager.GetResponsiveVisibleCapacity(
                        ModEntry.Config.FridgeColumns,
                        ModEntry.Config.FridgeVisibleRows,
                        Game1.uiViewport.Width,
                        Game1.uiViewport.Height);
            }
            return capacity;
        }
    }

    // ItemGrabMenu.FillOutStacks prefix/postfix
    // Temporarily swaps ItemsToGrabMenu.capacity to the full chest capacity before
    // stacks are filled, so items in hidden rows are considered too.
    // __state is the previous capacity used to restore it afterwards.
    [HarmonyPatch(typeof(ItemGrabMenu), nameof(ItemGrabMenu.FillOutStacks))]
    public static class ItemGrabMenuFillStacksPatch
    {
        public static void Prefix(ItemGrabMenu __instance, ref int __state)
        {
            __state = -1;
            if (__instance.context is not Chest chest)
                return;
            if (__instance.ItemsToGrabMenu == null)
                return;
            if (!BigStoneChestScrollManager.IsScrollableContainer(chest))
                return;
            // The previous capacity is kept in __state; -1 tells the postfix there is nothing to
            // restore.
            __state = __instance.ItemsToGrabMenu.capacity;
            // The full capacity lets stacking reach items in hidden rows, not just the visible
            // slice.
            __instance.ItemsToGrabMenu.capacity = chest.GetActualCapacity();
        }

        public static void Postfix(ItemGrabMenu __instance, int __state)
        {
            if (__state >= 0 && __instance.ItemsToGrabMenu != null)
                __instance.ItemsToGrabMenu.capacity = __state;
        }
    }

    // Chest.addItem filter for the kitchen fridge.
    // Only matched by specific parameter type (Item).
    [HarmonyPatch(typeof(Chest))]
    [HarmonyPatch("addItem")]
    [HarmonyPatch(new Type[] { typeof(Item) })]
    public class KitchenFridgeFilterPatch
    {
        private const string MINI_FRIDGE_ID = "(BC)216";

        // Vanilla legendary fish qualified IDs.
        private static readonly HashSet<string> LEGENDARY_FISH = new HashSet<string>
        {
            "(O)159",                     // Crimsonfish
            "(O)160",                     // Angler
            "(O)163",                     // Legend
            "(O)682", "(O)775",           // Mutant Carp, Glacierfish
            "(O)898", "(O)899", "(O)900", // Extended family
            "(O)901", "(O)902",
        };

        public static bool Prefix(Chest __instance, Item item, ref Item __result)
        {
            if (!ModEntry.IsKitchenFridge(__instance)) return true;

            // IDs are compared exactly and case-sensitively against the configured lists.
            string itemId = item.QualifiedItemId;

            // Priority: Allowlist check
            if (!string.IsNullOrWhiteSpace(ModEntry.Config.CustomAllowedItems))
            {
                // The list is split on single spaces only; other separators such as commas stay
                // part of an ID.
                var allowedIds = ModEntry.Config.CustomAllowedItems
                    .Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // An allowlisted ID bypasses the blocklist, the legendary fish and dinosaur egg
                // bans, and every category toggle.
                if (allowedIds.Contains(itemId))
                    return true; // ignore category checks
            }

            // Prohibit: Blocklist check
            if (!string.IsNullOrWhiteSpace(ModEntry.Config.CustomBlockedItems))
            {
                var blockedIds = ModEntry.Config.CustomBlockedItems
                    .Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (blockedIds.Contains(itemId))
                {
                    __result = item;
                    // The message is shown only while a chest menu is open, so other add paths
                    // refuse items silently.
                    if (Game1.activeClickableMenu is ItemGrabMenu)
                        Game1.showRedMessage($"{item.DisplayName} is blocked from the fridge by custom settings.");
                    return false;
                }
            }

            // Specific legendary fish are blocked while ordinary fish may remain allowed.
            if (ModEntry.Config.BlockLegendaryFish && LEGENDARY_FISH.Contains(itemId))
            {
                __result = item;
                if (Game1.activeClickableMenu is ItemGrabMenu)
                    Game1.showRedMessage("Legendary fish cannot be stored in the fridge.");
                return false;
            }

            if (ModEntry.Config.BlockDinosaurEggs && itemId == "(O)107")
            {
                __result = item;
                if (Game1.activeClickableMenu is ItemGrabMenu)
                    Game1.showRedMessage("Dinosaur eggs cannot be stored in the fridge.");
                return false;
            }

            // Resolve the item against enabled categories. The object edibility
            // fallback intentionally comes last so the individual toggles remain
            // meaningful and each candidate category is checked only once.
            bool isAllowed = false;
            // The item's own category decides; only an item in none of these categories falls
            // through to the edibility check.
            if (item.Category == StardewValley.Object.flowersCategory) isAllowed = ModEntry.Config.AllowFlowers;
            else if (item.Category == StardewValley.Object.FruitsCategory) isAllowed = ModEntry.Config.AllowFruits;
            else if (item.Category == StardewValley.Object.VegetableCategory) isAllowed = ModEntry.Config.AllowVegetables;
            else if (item.Category == StardewValley.Object.artisanGoodsCategory) isAllowed = ModEntry.Config.AllowArtisanGoods;
            else if (item.Category == StardewValley.Object.CookingCategory) isAllowed = ModEntry.Config.AllowCooking;
            else if (item.Category == StardewValley.Object.ingredientsCategory) isAllowed = ModEntry.Config.AllowIngredients;
            else if (item.Category == StardewValley.Object.FishCategory) isAllowed = ModEntry.Config.AllowFish;
            else if (ModEntry.Config.AllowEdibleItems && item is StardewValley.Object obj && obj.Edibility > 0) isAllowed = true;

            if (!isAllowed)
            {
                __result = item;
                // Alert the player if they manually tried to place an item via the inventory menu
                if (Game1.activeClickableMenu is ItemGrabMenu)
                {
                    Game1.showRedMessage($"{item.DisplayName} is not allowed in the fridge. Check your fridge filter settings.");
                }
                // Returning the item as the result leaves it with the sender instead of placing it
                // in the fridge.
                return false; // skip original and return item to sender
            }

            return true; // allowed category, run original
        }
    }
}
