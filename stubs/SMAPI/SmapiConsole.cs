// Stand-in SMAPI console (SMAPI and the game are not to be had here): it loads a mod folder as SMAPI
// does, runs the mods' console commands, and stands for the game's part, the player's actions, with
// a few plain lines. After each line it raises MenuChanged and draws the active menu, as a frame.
using System.Reflection;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Locations;
using StardewValley.Menus;
using StardewValley.Objects;

namespace StardewModdingAPI.Framework;

/// <summary>The Vault of Holding API, as another mod that calls it declares it.</summary>
public interface IVaultOfHoldingApi
{
    IDictionary<string, string> ValidateResponsiveLayout();
}

public sealed class SmapiConsole
{
    public readonly ModEvents Events = new();
    public readonly CommandHelper Commands = new();
    public readonly ModRegistry Registry = new();
    public readonly InputHelper Input = new();
    public readonly GenericModConfigMenuApi ConfigMenu = new();

    /// <summary>The save's containers by the name typed after "open".</summary>
    public Dictionary<string, Chest> Containers = new();

    private readonly Dictionary<string, Point> arrowCentres = new();
    private IClickableMenu lastMenu;

    /// <summary>Registers the config menu mod, loads the mod folder and raises GameLaunched.</summary>
    public static SmapiConsole Start(string modFolder)
    {
        SmapiConsole smapi = new();
        smapi.Registry.Apis["spacechase0.GenericModConfigMenu"] = smapi.ConfigMenu;
        smapi.LoadMod(modFolder);
        smapi.Events.GameLoop.GameLaunched?.Invoke(null, new());
        return smapi;
    }

    /// <summary>Loads a mod as SMAPI does: reads manifest.json, loads EntryDll, creates its Mod subclass, gives it its helper, monitor and manifest, calls Entry and registers its API.</summary>
    public Mod LoadMod(string folder)
    {
        folder = Path.GetFullPath(folder);
        // Reads the manifest without the checks SMAPI makes on its required fields, minimum API
        // version and dependencies.
        Manifest manifest = JsonConvert.DeserializeObject<Manifest>(File.ReadAllText(Path.Combine(folder, "manifest.json")));
        Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, manifest.EntryDll));
        Mod mod = (Mod)Activator.CreateInstance(assembly.GetTypes().Single(type => type.IsSubclassOf(typeof(Mod)) && !type.IsAbstract));
        mod.ModManifest = manifest;
        mod.Monitor = new Monitor(manifest.Name);
        mod.Helper = new ModHelper(folder, this.Events, this.Commands, this.Registry, this.Input);
        mod.Entry(mod.Helper);
        this.Registry.Apis[manifest.UniqueID] = mod.GetApi();
        Console.WriteLine($"Loaded {manifest.Name} {manifest.Version} by {manifest.Author}.");
        return mod;
    }

    /// <summary>Runs one typed line, then a frame; returns false on "quit".</summary>
    public bool Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        if (words[0] == "quit")
            return false;
        try
        {
            this.Run(words[0], words[1..]);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error running '{line}': {ex.Message}");
        }
        // One frame for each typed line, where the game runs about sixty a second, so anything
        // that moves one step per frame, such as a sprite's hover growth, advances one step per
        // line here.
        this.Tick();
        return true;
    }

    private void Run(string name, string[] args)
    {
        switch (name)
        {
            case "load":
                this.LoadSave();
                break;
            case "newday":
                // Raises DayStarted alone, whereas in SMAPI the night before also raises
                // DayEnding, Saving and Saved.
                this.Events.GameLoop.DayStarted?.Invoke(null, new());
                Console.WriteLine("A new day starts.");
                break;
            case "open":
                if (this.Containers.TryGetValue(args[0], out Chest container))
                    container.ShowMenu();
                else
                    Console.WriteLine(this.Containers.Count == 0 ? "No save is loaded: type load first." : $"No container named '{args[0]}'. The save has: {string.Join(", ", this.Containers.Keys)}.");
                break;
            case "viewport":
                // Changes the viewport without raising WindowResized or resizing an open menu, as
                // SMAPI and the game do on a resize, so only a menu opened afterwards lays out for
                // the new width.
                Game1.uiViewport = new Rectangle(0, 0, int.Parse(args[0]), int.Parse(args[1]));
                Console.WriteLine($"The viewport is {args[0]}x{args[1]}.");
                break;
            case "config":
                this.Config(args);
                break;
            case "api":
                foreach (KeyValuePair<string, string> pair in this.Registry.GetApi<IVaultOfHoldingApi>("garnovex.VaultOfHolding").ValidateResponsiveLayout())
                    Console.WriteLine($"{pair.Key}: {pair.Value}");
                break;
            case "put" or "take" or "click" or "wheel" or "fillstacks" or "look" or "close":
                if (Game1.activeClickableMenu is ItemGrabMenu { context: Chest chest } menu)
                    this.MenuAction(menu, chest, name, args);
                else
                    Console.WriteLine("No container is open: open one first.");
                break;
            default:
                if (this.Commands.Commands.TryGetValue(name, out Action<string, string[]> command))
                    command(name, args);
                else
                    Console.WriteLine($"Unknown command '{name}'. Mod commands: {string.Join(", ", this.Commands.Commands.Keys)}; "
                        + "game lines: load, newday, open, put, take, click, wheel, fillstacks, look, close, viewport, config, api, quit.");
                break;
        }
    }

    /// <summary>Loads the small save: a farmhouse and a cabin on the farm with unmarked fridges, three more containers and the player's items.</summary>
    private void LoadSave()
    {
        Game1.activeClickableMenu = null;
        Chest fridge = new("(BC)130"), cabinFridge = new("(BC)130"), miniFridge = new("(BC)216");
        miniFridge.fridge.Value = true;
        Game1.locations = new() { new FarmHouse { Name = "FarmHouse", fridge = fridge }, new GameLocation { Name = "Farm", buildings = { new() { indoors = new FarmHouse { Name = "Cabin", fridge = cabinFridge } } } } };
        this.Containers = new() { ["fridge"] = fridge, ["cabinfridge"] = cabinFridge, ["bigstone"] = new("(BC)BigStoneChest"), ["chest"] = new("(BC)130"), ["minifridge"] = miniFridge };
        Game1.player = new Farmer();
        Game1.player.Items.AddRange(new[] { ("24", 30), ("613", 5), ("390", 20), ("163", 1), ("107", 1) }.Select(item => ItemRegistry.Create(item.Item1, item.Item2)));
        Context.IsWorldReady = true;
        this.Events.GameLoop.SaveLoaded?.Invoke(null, new());
        this.Events.GameLoop.DayStarted?.Invoke(null, new());
        Console.WriteLine($"Loaded the save: the FarmHouse and a Cabin built on the Farm, with their fridges; containers {string.Join(", ", this.Containers.Keys)}; the player has {string.Join(", ", Game1.player.Items)}.");
    }

    private void MenuAction(ItemGrabMenu menu, Chest chest, string name, string[] args)
    {
        InventoryMenu grid = menu.ItemsToGrabMenu;
        switch (name)
        {
            case "put":
                Item item = ItemRegistry.Create(args[0], args.Length > 1 ? int.Parse(args[1]) : 1);
                string what = item.ToString();
                Item left = chest.addItem(item);
                Console.WriteLine(left == null ? $"{what} went in." : $"{left} came back.");
                break;
            case "take":
                int had = Game1.player.Items.Count;
                this.Click(grid.inventory[int.Parse(args[0])].bounds.Center);
                Console.WriteLine(Game1.player.Items.Count > had ? $"The player took {Game1.player.Items[^1]}." : "Nothing was taken.");
                break;
            case "click":
                bool arrow = args[0] is "up" or "down";
                if (arrow && !this.arrowCentres.ContainsKey(args[0]))
                    Console.WriteLine($"No {args[0]} arrow has been drawn.");
                else
                    this.Click(arrow ? this.arrowCentres[args[0]] : new Point(int.Parse(args[0]), int.Parse(args[1])));
                break;
            case "wheel":
                this.Input.Cursor = new CursorPosition(new Vector2(grid.xPositionOnScreen + grid.width / 2, grid.yPositionOnScreen + grid.height / 2));
                this.Events.Input.MouseWheelScrolled?.Invoke(null, new(args[0] == "up" ? 120 : -120));
                break;
            case "fillstacks":
                menu.FillOutStacks();
                Console.WriteLine($"The player has: {string.Join(", ", Game1.player.Items.Where(slot => slot != null))}.");
                break;
            case "look":
                int columns = grid.capacity / grid.rows;
                Console.WriteLine($"{chest.DisplayName} {chest.QualifiedItemId}{(chest.fridge.Value ? " (fridge)" : "")}{string.Concat(chest.modData.Select(pair => $" [{pair.Key}={pair.Value}]"))}: "
                    + $"{chest.Items.Count(slot => slot != null)} items, capacity {chest.GetActualCapacity()}, {columns}x{grid.rows} slots shown");
                for (int row = 0; row < grid.rows; row++)
                    Console.WriteLine(string.Join(" | ", Enumerable.Range(row * columns, columns).Select(i => $"[{grid.inventory[i].name}] {grid.drawnItems.ElementAtOrDefault(i)?.ToString() ?? "-"}")));
                List<string> arrows = ClickableTextureComponent.drawnThisFrame.Select(arrow => ArrowName(arrow, grid)).ToList();
                Console.WriteLine($"Arrows drawn: {(arrows.Count > 0 ? string.Join(", ", arrows) : "none")}");
                break;
            case "close":
                menu.exitThisMenu();
                break;
        }
    }

    /// <summary>A left click: ButtonPressed with the cursor there, then the menu's own click unless a mod suppressed it.</summary>
    private void Click(Point at)
    {
        this.Input.Cursor = new CursorPosition(at.ToVector2());
        this.Input.Suppressed.Clear();
        this.Events.Input.ButtonPressed?.Invoke(null, new(SButton.MouseLeft, this.Input.Cursor));
        if (!this.Input.Suppressed.Contains(SButton.MouseLeft))
            Game1.activeClickableMenu?.receiveLeftClick(at.X, at.Y);
    }

    /// <summary>An arrow beside the upper half of the grid is the up arrow; one beside the lower half is the down arrow.</summary>
    private static string ArrowName(ClickableTextureComponent arrow, InventoryMenu grid)
        => arrow.bounds.Center.Y < grid.yPositionOnScreen + grid.height / 2 ? "up" : "down";

    /// <summary>A frame: MenuChanged when the active menu changed, then the menu's draw and RenderedActiveMenu.</summary>
    private void Tick()
    {
        IClickableMenu menu = Game1.activeClickableMenu;
        if (menu != this.lastMenu)
        {
            IClickableMenu old = this.lastMenu;
            this.lastMenu = menu;
            this.Events.Display.MenuChanged?.Invoke(null, new(old, menu));
        }
        if (menu == null)
            return;
        ClickableTextureComponent.drawnThisFrame.Clear();
        // The menu's draw and RenderedActiveMenu both get a null SpriteBatch, where the game
        // passes its live one, so nothing here may draw through it.
        menu.draw(null);
        this.Events.Display.RenderedActiveMenu?.Invoke(null, new(null));
        if (menu is ItemGrabMenu grab)
        {
            foreach (ClickableTextureComponent arrow in ClickableTextureComponent.drawnThisFrame)
                this.arrowCentres[ArrowName(arrow, grab.ItemsToGrabMenu)] = arrow.bounds.Center;
        }
    }

    /// <summary>The config menu: lists the form, or sets an option (by its number), saves or resets.</summary>
    private void Config(string[] args)
    {
        switch (args.FirstOrDefault())
        {
            case null:
                int number = 0;
                foreach (GenericModConfigMenuApi.Entry entry in this.ConfigMenu.Entries)
                {
                    Console.WriteLine(entry.Kind switch
                    {
                        "section" => $"== {entry.Text()} ==",
                        "paragraph" => $"   {entry.Text()}",
                        _ => $"{++number}. {entry.Text()}: {Shown(entry, entry.GetValue())}{(entry.AllowedValues != null ? $" (choices: {string.Join(" ", entry.AllowedValues)})" : "")}"
                    });
                }
                break;
            case "set":
                GenericModConfigMenuApi.Entry option = this.ConfigMenu.Options[int.Parse(args[1]) - 1];
                string value = string.Join(' ', args[2..]);
                if (option.AllowedValues != null && !option.AllowedValues.Contains(value, StringComparer.OrdinalIgnoreCase))
                {
                    Console.WriteLine($"'{value}' is not one of the choices for {option.Text()}.");
                    break;
                }
                // Hands the setter the value with the casing typed, so it may get 'false' or
                // 'small' for an allowed 'False' or 'Small', whereas the config menu's dropdown
                // only ever gives an allowed value exactly as listed.
                option.SetValue(value);
                Console.WriteLine($"{option.Text()}: {Shown(option, option.GetValue())}");
                break;
            case "save":
                this.ConfigMenu.Save();
                Console.WriteLine("Saved the config.");
                break;
            case "reset":
                this.ConfigMenu.Reset();
                Console.WriteLine("Reset the config to its defaults.");
                break;
        }
    }

    private static string Shown(GenericModConfigMenuApi.Entry option, string value) => option.FormatValue?.Invoke(value) ?? value;
}
