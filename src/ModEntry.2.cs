using HarmonyLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewModdingAPI.Utilities;
using StardewValley;
using StardewValley.GameData.BigCraftables;
using StardewValley.GameData.Objects;
using StardewValley.Locations;
using StardewValley.Menus;
using StardewValley.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SObject = StardewValley.Object;
using SButton = StardewModdingAPI.SButton;

namespace VaultOfHolding;

/// <summary>The main entry point for the Vault of Holding mod.</summary>
public class ModEntry : Mod {
    /// <summary>Global static reference to the logger.</summary>
    internal static IMonitor Log;

    /// <summary>Global static reference to the mod helper.</summary>
    internal static IModHelper ModHelper;

    /// <summary>Global static reference to the mod instance.</summary>
    internal static ModEntry Instance;

    /// <summary>Global static reference to the mod configuration.</summary>
    internal static ModConfig Config;

    /// <summary>The qualified item ID of a Big Stone Chest.</summary>
    private const string BIG_STONE_CHEST_ID = "(BC)BigStoneChest";

    /// <summary>Persistent marker for automatically configured kitchen fridges.</summary>
    internal const string KitchenFridgeKey = "garnovex.VaultOfHolding/KitchenFridge";

    /// <summary>Validation API instance.</summary>
    private VaultOfHoldingApi? validationApi;

    /// <summary>Mod entry point called by SMAPI after mod is loaded.</summary>
    /// <param name="helper">The mod helper interface for interacting with SMAPI features.</param>
    public override void Entry(IModHelper helper) {
        Instance = this;
        Log = Monitor;
        ModHelper = helper;
        Config = helper.ReadConfig<ModConfig>();

        // Apply Harmony patches
        new Harmony(this.ModManifest.UniqueID).PatchAll();

        // Register event handlers
        helper.Events.GameLoop.GameLaunched += this.OnGameLaunched;
        // Marking runs on save load for chests already in the save, and again each day for
        // kitchens that appear or change later.
        helper.Events.GameLoop.SaveLoaded += (_, _) => MarkKitchenFridges();
        helper.Events.GameLoop.DayStarted += (_, _) => MarkKitchenFridges();
        helper.Events.Display.MenuChanged += this.OnMenuChanged;
        helper.Events.Display.RenderedActiveMenu += this.OnRenderedActiveMenu;
        helper.Events.Input.ButtonPressed += this.OnButtonPressed;
        helper.Events.Input.MouseWheelScrolled += this.OnMouseWheelScrolled;

        // Register console commands
        helper.ConsoleCommands.Add("dump_cooking_ingredients", "Dumps all items that can be used in cooking recipes to a file", this.DumpCookingIngredients);
        helper.ConsoleCommands.Add("fill_chest", "Fill open chest with 2 stacks of every item in the game", this.FillChestWithAllItems);
        helper.ConsoleCommands.Add("clear_chest", "Clear all items from the open chest", this.ClearChest);
    }

    /// <inheritdoc/>
    public override object? GetApi()
        => this.validationApi ??= new VaultOfHoldingApi();

    /// <summary>Determines whether a chest (other than a Mini-Fridge) is a kitchen fridge.</summary>
    internal static bool IsKitchenFridge(Chest? chest)
        => chest is not null
        && chest.QualifiedItemId != "(BC)216"
        && (chest.fridge.Value || chest.modData.GetValueOrDefault(KitchenFridgeKey, null) == "true");

    /// <summary>Marks farmhouse kitchen fridges, including chests already placed in save files.</summary>
    private static void MarkKitchenFridges() {
        // Every farmhouse is visited, including cabins (building interiors), so each player's
        // kitchen fridge gets marked.
        foreach (FarmHouse farmhouse in Game1.locations
            .Concat(Game1.locations.SelectMany(location => location.buildings.Select(building => building.GetIndoors())))
            .OfType<FarmHouse>()) {
            Chest? fridge = farmhouse.GetFridge(false);
            if (fridge is not null) {
                // Setting both the fridge flag and the modData marker means IsKitchenFridge
                // recognises the chest even when the fridge flag is not set on it.
                fridge.fridge.Value = true;
                fridge.modData[KitchenFridgeKey] = "true";
            }
        }
    }

    /// <summary>Raised after the game is launched, right before the first update tick.</summary>
    private void OnGameLaunched(object? sender, GameLaunchedEventArgs e) {
        // Get Generic Mod Config Menu API (if it's installed)
        IGenericModConfigMenuApi? configMenu = this.Helper.ModRegistry.GetApi<IGenericModConfigMenuApi>("spacechase0.GenericModConfigMenu");
        if (configMenu is null)
            return;

        // Register mod configuration
        configMenu.Register(
            mod: this.ModManifest,
            reset: () => ModEntry.Config = new ModConfig(),
            save: () => this.Helper.WriteConfig(ModEntry.Config)
        );

        // === Chest Display Settings ===
        configMenu.AddSectionTitle(
            mod: this.ModManifest,
            text: () => "Chest Display Settings",
            tooltip: () => "Set the largest Big Stone Chest layout. The open menu automatically narrows to fit the current screen and interface zoom."
        );

        // The chosen value is stored as text and parsed back with int.Parse; the allowed list
        // limits input to numeric strings.
        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.ChestColumns.ToString(),
            setValue: value => ModEntry.Config.ChestColumns = int.Parse(value),
            name: () => "Maximum Columns",
            tooltip: () => "Maximum columns to display. The actual width is reduced when needed to keep the menu and its buttons on-screen.",
            allowedValues: new string[] { "3", "7", "9", "11", "13", "15", "17", "19", "21" },
            formatAllowedValue: value => $"{value} columns max"
        );

        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.ChestVisibleRows.ToString(),
            setValue: value => ModEntry.Config.ChestVisibleRows = int.Parse(value),
            name: () => "Visible Rows (Height)",
            tooltip: () => "Preferred visible height. Five rows automatically becomes three on a compact viewport.",
            allowedValues: new string[] { "3", "5" },
            formatAllowedValue: value => $"{value} rows"
        );

        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.ChestHiddenRows.ToString(),
            setValue: value => ModEntry.Config.ChestHiddenRows = int.Parse(value),
            name: () => "Additional Hidden Rows",
            tooltip: () => "Number of additional rows that can be scrolled to",
            allowedValues: new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" },
            formatAllowedValue: value => value == "0" ? "No scrolling" : $"{value} extra rows"
        );

        configMenu.AddParagraph(
            mod: this.ModManifest,
            text: () => "Note: Changes take effect when you reopen the chest."
        );

        // === Kitchen Fridge Settings ===
        configMenu.AddSectionTitle(
            mod: this.ModManifest,
            text: () => "Kitchen Fridge Settings",
            tooltip: () => "Set the largest fridge layout. The open menu automatically narrows to fit the current screen and interface zoom."
        );

        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.FridgeColumns.ToString(),
            setValue: value => ModEntry.Config.FridgeColumns = int.Parse(value),
            name: () => "Fridge Maximum Columns",
            tooltip: () => "Maximum columns to display. The actual width is reduced when needed to keep the menu and its buttons on-screen.",
            allowedValues: new string[] { "3", "7", "9", "11", "13", "15", "17", "19", "21" },
            formatAllowedValue: value => $"{value} columns max"
        );

        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.FridgeVisibleRows.ToString(),
            setValue: value => ModEntry.Config.FridgeVisibleRows = int.Parse(value),
            name: () => "Fridge Visible Rows (Height)",
            tooltip: () => "Preferred visible height. Five rows automatically becomes three on a compact viewport.",
            allowedValues: new string[] { "3", "5" },
            formatAllowedValue: value => $"{value} rows"
        );

        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.FridgeHiddenRows.ToString(),
            setValue: value => ModEntry.Config.FridgeHiddenRows = int.Parse(value),
            name: () => "Fridge Additional Hidden Rows",
            tooltip: () => "Number of additional rows that can be scrolled to in the fridge",
            allowedValues: new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "100" },
            formatAllowedValue: value => value == "0" ? "No scrolling" : $"{value} extra rows"
        );

        configMenu.AddParagraph(
            mod: this.ModManifest,
            text: () => "Note: Fridge changes take effect when you reopen the fridge."
        );

        // === Fridge Item Filtering ===
        configMenu.AddSectionTitle(
            mod: this.ModManifest,
            text: () => "Fridge Item Filtering",
            tooltip: () => "Configure which items can be stored in the Kitchen Fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowFlowers,
            setValue: value => ModEntry.Config.AllowFlowers = value,
            name: () => "Allow Flowers",
            tooltip: () => "Allow flower items in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowFruits,
            setValue: value => ModEntry.Config.AllowFruits = value,
            name: () => "Allow Fruits",
            tooltip: () => "Allow fruit items in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowVegetables,
            setValue: value => ModEntry.Config.AllowVegetables = value,
            name: () => "Allow Vegetables",
            tooltip: () => "Allow vegetable items in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowArtisanGoods,
            setValue: value => ModEntry.Config.AllowArtisanGoods = value,
            name: () => "Allow Artisan Goods",
            tooltip: () => "Allow artisan goods (wine, cheese, etc.) in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowCooking,
            setValue: value => ModEntry.Config.AllowCooking = value,
            name: () => "Allow Cooked Foods",
            tooltip: () => "Allow prepared/cooked food items in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowIngredients,
            setValue: value => ModEntry.Config.AllowIngredients = value,
            name: () => "Allow Ingredients",
            tooltip: () => "Allow cooking ingredients in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowFish,
            setValue: value => ModEntry.Config.AllowFish = value,
            name: () => "Allow Fish",
            tooltip: () => "Allow fish items in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.AllowEdibleItems,
            setValue: value => ModEntry.Config.AllowEdibleItems = value,
            name: () => "Allow Other Edible Items",
            tooltip: () => "Allow other items that provide energy/health when eaten"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.BlockLegendaryFish,
            setValue: value => ModEntry.Config.BlockLegendaryFish = value,
            name: () => "Block Legendary Fish",
            tooltip: () => "Prevent legendary fish from being stored in the fridge"
        );

        configMenu.AddBoolOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.BlockDinosaurEggs,
            setValue: value => ModEntry.Config.BlockDinosaurEggs = value,
            name: () => "Block Dinosaur Eggs",
            tooltip: () => "Prevent dinosaur eggs from being stored in the fridge"
        );

        // Entries are separated by spaces and written as fully qualified IDs such as (O)24.
        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.CustomBlockedItems,
            setValue: value => ModEntry.Config.CustomBlockedItems = value,
            name: () => "Custom Blocked Items",
            tooltip: () => "Space-separated list of item FQIDs to block (e.g., '(O)24 (O)78')"
        );

        configMenu.AddTextOption(
            mod: this.ModManifest,
            getValue: () => ModEntry.Config.CustomAllowedItems,
            setValue: value => ModEntry.Config.CustomAllowedItems = value,
            name: () => "Custom Allowed Items",
            tooltip: () => "Space-separated list of item FQIDs to always allow (e.g., '(O)24 (O)78')"
        );

        configMenu.AddParagraph(
            mod: this.ModManifest,
            text: () => "Custom items override category settings. FQID examples: (O)24 for Parsnip, (BC)13 for Furnace."
        );
    }

    /// <summary>Raised after the game state is updated when the active menu changes.</summary>
    private void OnMenuChanged(object? sender, MenuChangedEventArgs e) {
        // track when an item grab menu is opened (for Big Stone Chest scrolling)
        if (e.NewMenu is not ItemGrabMenu menu || menu.context is not Chest chest || menu.ItemsToGrabMenu is not InventoryMenu inventoryMenu) {
            // Any menu that is not a chest grab menu clears scroll state, which leaves the column
            // count at zero so the input and render handlers stop early.
            BigStoneChestScrollManager.Reset();
            return;
        }

        // Handle both Big Stone Chests and farmhouse fridges
        bool isBigStoneChest = BigStoneChestScrollManager.IsBigStoneChest(chest);
        bool isFarmhouseFridge = BigStoneChestScrollManager.IsFarmhouseFridge(chest);

        if (!isBigStoneChest && !isFarmhouseFridge)
            return;

        // skip if this is the same chest/fridge (don't reset scroll state for the same container)
        if (e.OldMenu is ItemGrabMenu oldMenu && oldMenu.context == chest)
            return;

        // set up scrolling arrows...
        BigStoneChestScrollManager.SetOffset(0);
        // Derive columns from the grid the menu actually built rather than from config, since the
        // menu may narrow the layout to fit the screen; both Max(1, ...) guards keep a zero row
        // count or capacity from dividing by zero or yielding zero columns.
        int columns = Math.Max(1, inventoryMenu.capacity / Math.Max(1, inventoryMenu.rows));
        BigStoneChestScrollManager.SetColumns(columns);

        // No arrows are needed when both the chest capacity and the current item count fit in the
        // visible grid; scroll state is still set so the other handlers see a nonzero column
        // count.
        if (chest.GetActualCapacity() <= inventoryMenu.capacity && inventoryMenu.actualInventory.Count <= inventoryMenu.capacity)
            return;

        // up arrow (in one of the open columns)
        int upColumn = Math.Min(columns - 1, inventoryMenu.inventory.Count - 1);
        ClickableComponent upTile = inventoryMenu.inventory[upColumn];
        ClickableTextureComponent upArrow = BigStoneChestScrollManager.GetUpArrow();
        // Splice the arrow into controller navigation: it takes over the tile's old right
        // neighbour and the tile now points right to the arrow, so gamepad focus can reach it and
        // continue past it.
        upArrow.rightNeighborID = upTile.rightNeighborID;
        upArrow.leftNeighborID = upTile.myID;
        upTile.rightNeighborID = upArrow.myID;
        upArrow.bounds = new Rectangle(
            inventoryMenu.xPositionOnScreen + inventoryMenu.width + 8,
            upTile.bounds.Center.Y - 24,
            44,
            48
        );

        // down arrow (in one of the open columns)
        ClickableComponent downTile = inventoryMenu.inventory[inventoryMenu.capacity - 1];
        ClickableTextureComponent downArrow = BigStoneChestScrollManager.GetDownArrow();
        downArrow.rightNeighborID = downTile.rightNeighborID;
        downArrow.leftNeighborID = downTile.myID;
        downTile.rightNeighborID = downArrow.myID;
        downArrow.bounds = new Rectangle(
            inventoryMenu.xPositionOnScreen + inventoryMenu.width + 8,
            downTile.bounds.Center.Y - 24,
            44,
            48
        );

        // Guard against adding the same shared arrow instances twice, since the manager hands back
        // the same components each time a menu opens.
        if (!menu.allClickableComponents.Contains(upArrow))
            menu.allClickableComponents.Add(upArrow);
        if (!menu.allClickableComponents.Contains(downArrow))
            menu.allClickableComponents.Add(downArrow);
    }

    /// <summary>Raised after the player presses a button on the keyboard, controller, or mouse.</summary>
    private void OnButtonPressed(object? sender, ButtonPressedEventArgs e) {
        // A column count of zero means no scrollable container menu was set up, so this check
        // short-circuits before any menu or cursor work.
        if (BigStoneChestScrollManager.GetColumns() is 0
            || Game1.activeClickableMenu is not ItemGrabMenu menu || menu.ItemsToGrabMenu is not InventoryMenu inventory
            || menu.context is not Chest chest || !BigStoneChestScrollManager.IsScrollableContainer(chest))
            return;

        switch (e.Button) {
            case SButton.MouseLeft:
            case SButton.ControllerA: {
                    // The cursor is converted to UI-scaled coordinates so it matches the arrow
                    // bounds, which were built in menu space.
                    Point cursorPos = Utility.ModifyCoordinatesForUIScale(e.Cursor.GetScaledScreenPixels()).ToPoint();
                    // hiddenRows counts the rows below the visible grid; for example 70 items in
                    // 10 columns with 5 visible rows gives ceil(7.0) - 5 = 2 hidden rows, so the
                    // offset can range from 0 to 20.
                    int hiddenRows = (int)Math.Ceiling(inventory.actualInventory.Count / (float)BigStoneChestScrollManager.GetColumns()) - inventory.rows;

                    if (hiddenRows > 0) {
                        ClickableTextureComponent upArrow = BigStoneChestScrollManager.GetUpArrow();
                        ClickableTextureComponent downArrow = BigStoneChestScrollManager.GetDownArrow();
                        int currentOffset = BigStoneChestScrollManager.GetOffset();

                        if (currentOffset > 0 && upArrow.containsPoint(cursorPos.X, cursorPos.Y)) {
                            // The enlarged scale gives the arrow a brief press feedback before it
                            // settles back on hover.
                            upArrow.scale = 3f;
                            BigStoneChestScrollManager.SetOffset(currentOffset - BigStoneChestScrollManager.GetColumns());
                            // Suppress the click so the game does not also treat it as a click on
                            // the slot or menu underneath the arrow.
                            this.Helper.Input.Suppress(e.Button);
                            Game1.playSound("drumkit6");
                            return;
                        }

                        // Scrolling down stops once the offset reaches hiddenRows * columns, which
                        // is the offset that shows the last row at the bottom.
                        if (currentOffset < (hiddenRows * BigStoneChestScrollManager.GetColumns()) && downArrow.containsPoint(cursorPos.X, cursorPos.Y)) {
                            downArrow.scale = 3f;
                            BigStoneChestScrollManager.SetOffset(currentOffset + BigStoneChestScrollManager.GetColumns());
                            this.Helper.Input.Suppress(e.Button);
                            Game1.playSound("drumkit6");
                            return;
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>Raised after the player scrolls the mouse wheel.</summary>
    private void OnMouseWheelScrolled(object? sender, MouseWheelScrolledEventArgs e) {
        if (BigStoneChestScrollManager.GetColumns() is 0
            || Game1.activeClickableMenu is not ItemGrabMenu menu || menu.ItemsToGrabMenu is not InventoryMenu inventory
            || menu.context is not Chest chest || !BigStoneChestScrollManager.IsScrollableContainer(chest))
            return;

        Point cursorPos = Utility.ModifyCoordinatesForUIScale(this.Helper.Input.GetCursorPosition().GetScaledScreenPixels()).ToPoint();
        // The wheel only scrolls while the cursor is over the chest grid, so wheel use elsewhere
        // in the menu is left to the game.
        if (!inventory.isWithinBounds(cursorPos.X, cursorPos.Y))
            return;

        // One wheel notch moves exactly one row; this does not clamp, so any bounds on the offset
        // depend on SetOffset.
        BigStoneChestScrollManager.SetOffset(
            BigStoneChestScrollManager.GetOffset() + (e.Delta > 0 ? -BigStoneChestScrollManager.GetColumns() : BigStoneChestScrollManager.GetColumns())
        );
    }

    /// <summary>Raised after a game menu is drawn to the sprite batch, but before the mouse cursor is drawn.</summary>
    private void OnRenderedActiveMenu(object? sender, RenderedActiveMenuEventArgs e) {
        if (BigStoneChestScrollManager.GetColumns() is 0
            || Game1.activeClickableMenu is not ItemGrabMenu menu || menu.ItemsToGrabMenu is not InventoryMenu inventory
            || menu.context is not Chest chest || !BigStoneChestScrollManager.IsScrollableContainer(chest))
            return;

        // Same hidden-row count as the click handler, so an arrow is only drawn when a click on it
        // would actually scroll.
        int hiddenRows = (int)Math.Ceiling(inventory.actualInventory.Count / (float)BigStoneChestScrollManager.GetColumns()) - inventory.rows;

        if (hiddenRows > 0) {
            Point cursorPos = Utility.ModifyCoordinatesForUIScale(this.Helper.Input.GetCursorPosition().GetScaledScreenPixels()).ToPoint();
            int currentOffset = BigStoneChestScrollManager.GetOffset();
            ClickableTextureComponent upArrow = BigStoneChestScrollManager.GetUpArrow();
            ClickableTextureComponent downArrow = BigStoneChestScrollManager.GetDownArrow();

            // The up arrow is drawn only when there is something above to scroll back to.
            if (currentOffset > 0) {
                upArrow.tryHover(cursorPos.X, cursorPos.Y);
                upArrow.draw(e.SpriteBatch);
            }

            // The down arrow disappears once the last row is visible.
            if (currentOffset < (hiddenRows * BigStoneChestScrollManager.GetColumns())) {
                downArrow.tryHover(cursorPos.X, cursorPos.Y);
                downArrow.draw(e.SpriteBatch);
            }
        }
    }

    /// <summary>Console command to dump all cooking ingredients to a file.</summary>
    private void DumpCookingIngredients(string command, string[] args) {
        if (!Context.IsWorldReady)
            return;

        try {
            // Get all items that are used in cooking recipes
            HashSet<string> cookingIngredients = new HashSet<string>();

            // Load cooking recipes from Data/CookingRecipes (uses category IDs)
            var cookingRecipesData = Game1.content.Load<Dictionary<string, string>>("Data/CookingRecipes");

            foreach (var kvp in cookingRecipesData) {
                // Recipe fields are separated by '/', and the first field holds the ingredient
                // list.
                string[] parts = kvp.Value.Split('/');
                if (parts.Length > 0) {
                    // First part is the recipe ingredients list
                    string[] ingredients = parts[0].Split(' ');

                    // Ingredients are stored in pairs: (item/category ID) (quantity)
                    // We only need the item/category IDs, so skip every odd index
                    for (int i = 0; i < ingredients.Length; i += 2) {
                        string itemId = ingredients[i];

                        // Check if it's a category (negative ID)
                        if (itemId.StartsWith("-")) {
                            int categoryId = int.Parse(itemId);
                            // Get all items in this category
                            this.AddItemsByCategory(cookingIngredients, categoryId);
                        }
                        else {
                            // It's a specific item, add it directly
                            cookingIngredients.Add(itemId);
                        }
                    }
                }
            }

            // Build the output file
            var output = new System.Text.StringBuilder();
            output.AppendLine("# Cooking Ingredients Export");
            output.AppendLine($"# Generated on {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            output.AppendLine($"# Total unique ingredient types: {cookingIngredients.Count}");
            output.AppendLine();
            output.AppendLine("FQID\tDisplay Name\tCategory\tType\tDescription");

            // Sort ingredients by FQID for easier reading
            var sortedIngredients = cookingIngredients.OrderBy(id => id).ToList();

            foreach (var fqid in sortedIngredients) {
                try {
                    // Each ingredient is created separately so a single bad ID only writes an
                    // [ERROR] row instead of stopping the export.
                    var item = ItemRegistry.Create(fqid);
                    if (item != null) {
                        string displayName = item.DisplayName;
                        string category = this.GetCategoryName(item.Category);
                        string itemType = item.GetType().Name;
                        // Line breaks are removed from descriptions so each item stays on a single
                        // line of the tab-separated file.
                        string description = item.getDescription().Replace("\n", " ").Replace("\r", " ");

                        output.AppendLine($"{fqid}\t{displayName}\t{category}\t{itemType}\t{description}");
                    }
                }
                catch (Exception) {
                    output.AppendLine($"{fqid}\t[ERROR]\t[ERROR]\t[ERROR]\t[Could not load item]");
                }
            }

            // Write to file in diagnostics folder
            string directoryPath = Path.Combine(Constants.GamePath, "diagnostics", "vault-of-holding");
            Directory.CreateDirectory(directoryPath);

            string outputFile = Path.Combine(directoryPath, "cooking_ingredients.txt");
            File.WriteAllText(outputFile, output.ToString());
        }
        catch (Exception ex) {
            this.Monitor.Log($"Could not dump cooking ingredients: {ex}", LogLevel.Error);
        }
    }

    /// <summary>Add all items in a category to the ingredients list.</summary>
    private void AddItemsByCategory(HashSet<string> ingredients, int categoryId) {
        // Load all object data to find items in this category
        var objectData = Game1.content.Load<Dictionary<string, ObjectData>>("Data/Objects");

        foreach (var kvp in objectData) {
            string itemId = kvp.Key;

            try {
                // Create the item to check its category
                var item = ItemRegistry.Create($"(O){itemId}");
                if (item != null && item.Category == categoryId) {
                    ingredients.Add($"(O){itemId}");
                }
            }
            catch {
                // Skip items that can't be created
            }
        }
    }

    /// <summary>Get user-friendly category name.</summary>
    private string GetCategoryName(int category) {
        // Any category missing from this map is shown as its raw number.
        return category switch {
            -4 => "Fish",
            -5 => "Egg",
            -6 => "Milk",
            -7 => "Cooking",
            -8 => "Crafting",
            -9 => "Big Craftable",
            -12 => "Gem",
            -15 => "Metal Resources",
            -16 => "Building Resources",
            -18 => "Animal Products",
            -19 => "Fertilizer",
            -20 => "Junk",
            -21 => "Bait",
            -22 => "Tackle",
            -24 => "Furniture",
            -25 => "Ingredients",
            -26 => "Artisan Goods",
            -27 => "Syrup",
            -74 => "Seeds",
            -75 => "Vegetables",
            -79 => "Fruits",
            -80 => "Flowers",
            -81 => "Forage",
            -95 => "Hat",
            -96 => "Ring",
            -97 => "Weapon",
            -98 => "Boots",
            -99 => "Tool",
            _ => $"Category {category}"
        };
    }

    /// <summary>Console command to fill an open chest with 2 stacks of every item in the game.</summary>
    private void FillChestWithAllItems(string command, string[] args) {
        if (!Context.IsWorldReady) {
            this.Monitor.Log("World is not ready. Please load a save first.", LogLevel.Error);
            return;
        }

        // Check if a chest is open
        if (Game1.activeClickableMenu is not ItemGrabMenu menu) {
            this.Monitor.Log("No chest is open. Please open a chest first.", LogLevel.Error);
            return;
        }

        // Get the chest inventory
        StardewValley.Inventories.Inventory? chestInventory = null;
        Chest? chestObject = null;
        // The chest is found through the target of the grab delegate, not through the menu's
        // context.
        if (menu.behaviorOnItemGrab?.Target is Chest chest) {
            chestObject = chest;
            chestInventory = chest.Items;
        }
        else {
            this.Monitor.Log("Could not access chest object.", LogLevel.Error);
            return;
        }

        if (chestInventory == null) {
            this.Monitor.Log("Could not access chest inventory.", LogLevel.Error);
            return;
        }

        // Mini-Fridges (BC)216 fill like ordinary chests; only kitchen fridges get a single stack
        // of each item.
        bool fillFridge = chestObject.fridge.Value
            && chestObject.QualifiedItemId != "(BC)216";
        string containerName = fillFridge ? "fridge" : "chest";

        this.Monitor.Log($"Starting to fill {containerName} with {(fillFridge ? "1" : "2")} stack{(fillFridge ? "" : "s")} of every item... {containerName[..1].ToUpper()}{containerName[1..]} has {chestInventory.Count} slots", LogLevel.Info);

        // Count free slots
        int freeSlots = chestInventory.Count(x => x == null);
        this.Monitor.Log($"Empty slots available: {freeSlots}", LogLevel.Debug);

        if (freeSlots == 0 && !fillFridge) {
            this.Monitor.Log($"{containerName.Substring(0, 1).ToUpper() + containerName.Substring(1)} appears to be full already!", LogLevel.Warn);
        }

        var addedCount = 0;
        var skippedCount = 0;

        // Get all items from object data
        var objectData = Game1.content.Load<Dictionary<string, ObjectData>>("Data/Objects");

        foreach (var kvp in objectData) {
            string itemId = kvp.Key;

            try {
                string fqid = $"(O){itemId}";

                // Test if item can be created
                var item = ItemRegistry.Create(fqid);
                // Objects that do not stack are skipped, which leaves out tools and similar single
                // items.
                if (item == null || item.maximumStackSize() <= 1) {
                    skippedCount++;
                    continue;
                }

                // Add stacks of this item (1 for a fridge, 2 otherwise)
                int stacksToCreate = fillFridge ? 1 : 2;
                for (int i = 0; i < stacksToCreate; i++) {
                    // Create a full stack of the item
                    var itemToAdd = ItemRegistry.Create(fqid, item.maximumStackSize());
                    if (itemToAdd != null) {
                        // addItem returns null if all items were added, or the leftover if addition failed
                        var remainingItem = chestObject.addItem(itemToAdd);

                        // If remainingItem is null, all items were added successfully
                        // If remainingItem has items, the addition failed (chest full)
                        if (remainingItem == null || remainingItem.Stack < itemToAdd.Stack) {
                            addedCount++;
                        } else if (!fillFridge && chestObject.Items.Count >= 200) {
                            // Stop once the chest has reached its safe capacity unless it is a fridge
                            this.Monitor.Log($"Chest has reached maximum safe capacity! Added {addedCount} items", LogLevel.Info);
                            return;
                        }
                    }
                }

                // Also add high quality versions if the item can have quality
                if (item is SObject sObj) {
                    if (this.CanHaveQuality(sObj)) {
                        // Add stacks of each higher quality level
                        int[] qualities = { 1, 2, 4 }; // Silver, Gold, Iridium

                        foreach (int quality in qualities) {
                            for (int i = 0; i < stacksToCreate; i++) {
                                var qualityItem = ItemRegistry.Create(fqid, item.maximumStackSize(), quality);
                                if (qualityItem != null) {
                                    var remainingItem = chestObject.addItem(qualityItem);

                                    // If remainingItem is null, all items were added successfully
                                    // If remainingItem has items, the addition failed (chest full)
                                    if (remainingItem == null || remainingItem.Stack < qualityItem.Stack) {
                                        addedCount++;
                                    } else if (!fillFridge && chestObject.Items.Count >= 200) {
                                        this.Monitor.Log($"Chest has reached maximum safe capacity! Added {addedCount} items", LogLevel.Info);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                this.Monitor.Log($"Failed to add item (O){itemId}: {ex.Message}", LogLevel.Trace);
                skippedCount++;
            }

            // Progress is logged each time the combined count reaches a multiple of 100.
            if ((addedCount + skippedCount) % 100 == 0) {
                this.Monitor.Log($"Progress: {addedCount} added, {skippedCount} skipped", LogLevel.Info);
            }
        }

        // Also add big craftables
        var bigCraftables = Game1.content.Load<Dictionary<string, BigCraftableData>>("Data/BigCraftables");

        foreach (var kvp in bigCraftables) {
            try {
                string fqid = $"(BC){kvp.Key}";
                var item = ItemRegistry.Create(fqid);

                if (item == null || item.maximumStackSize() <= 1)
                    continue;

                // Add 2 stacks (big craftables are usually expensive)
                for (int i = 0; i < 2; i++) {
                    var itemToAdd = ItemRegistry.Create(fqid, item.maximumStackSize());
                    if (itemToAdd != null) {
                        // addItem returns null if all items were added, or the leftover if addition failed
                        var remainingItem = chestObject.addItem(itemToAdd);

                        // If remainingItem is null, all items were added successfully
                        // If remainingItem has items, the addition failed (chest full)
                        if (remainingItem != null && remainingItem.Stack >= itemToAdd.Stack) {
                            this.Monitor.Log($"Chest is full! Added {addedCount} items", LogLevel.Info);
                            return;
                        } else {
                            addedCount++;
                        }
                    }
                }
            }
            catch {
                skippedCount++;
            }
        }

        // Try to add furniture (this might be slow for many furniture items)
        try {
            var furnitureData = Game1.content.Load<Dictionary<string, string>>("Data/Furniture");
            foreach (var kvp in furnitureData) {
                try {
                    string fqid = $"(F){kvp.Key}";
                    var item = ItemRegistry.Create(fqid);

                    if (item == null || item.maximumStackSize() <= 1)
                        continue;

                    // Add 2 stacks of furniture
                    for (int i = 0; i < 2; i++) {
                        var itemToAdd = ItemRegistry.Create(fqid, item.maximumStackSize());
                        if (itemToAdd != null) {
                            // addItem returns null if all items were added, or the leftover if addition failed
                            var remainingItem = chestObject.addItem(itemToAdd);

                            // If remainingItem is null, all items were added successfully
                            // If remainingItem has items, the addition failed (chest full)
                            if (remainingItem != null && remainingItem.Stack >= itemToAdd.Stack) {
                                this.Monitor.Log($"Chest is full! Added {addedCount} items", LogLevel.Info);
                                return;
                            } else {
                                addedCount++;
                            }
                        }
                    }
                }
                catch {
                    skippedCount++;
                }
            }
        }
        catch {
            // Furniture loading might fail in some cases
        }

        this.Monitor.Log($"✅ Finished! Added {addedCount} items to {(fillFridge ? "fridge" : "chest")}", LogLevel.Info);
    }

    /// <summary>Check if an item can have quality versions.</summary>
    private bool CanHaveQuality(SObject obj) {
        // Big craftables never have quality
        if (obj.bigCraftable.Value)
            return false;

        // Crops, fish, animal products, etc. can have quality
        int category = obj.Category;
        if (category == SObject.VegetableCategory ||
            category == SObject.FishCategory ||
            category == SObject.EggCategory ||
            category == SObject.MilkCategory ||
            category == SObject.FruitsCategory ||
            category == SObject.artisanGoodsCategory ||
            category == SObject.flowersCategory ||
            category == SObject.GreensCategory ||
            category == SObject.sellAtPierresAndMarnies ||
            category == SObject.SyrupCategory ||
            category == SObject.monsterLootCategory) {
            return true;
        }

        return false;
    }

    /// <summary>Console command to clear all items from an open chest.</summary>
    private void ClearChest(string command, string[] args) {
        if (!Context.IsWorldReady) {
            this.Monitor.Log("World is not ready. Please load a save first.", LogLevel.Error);
            return;
        }

        // Check if a chest is open
        if (Game1.activeClickableMenu is not ItemGrabMenu menu) {
            this.Monitor.Log("No chest is open. Please open a chest first.", LogLevel.Error);
            return;
        }

        // Get the chest inventory
        if (menu.behaviorOnItemGrab?.Target is not Chest chest) {
            this.Monitor.Log("Could not access chest object.", LogLevel.Error);
            return;
        }

        // The count includes empty slots, since Items.Count counts every slot.
        int itemCount = chest.Items.Count;
        chest.Items.Clear();

        this.Monitor.Log($"✅ Cleared {itemCount} items from chest", LogLevel.Info);

        // Close the chest menu
        Game1.activeClickableMenu?.exitThisMenu();
    }
}
