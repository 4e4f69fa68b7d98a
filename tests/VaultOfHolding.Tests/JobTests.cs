using Newtonsoft.Json.Linq;
using StardewModdingAPI;
using StardewValley;
using StardewValley.Locations;
using StardewValley.Objects;

namespace VaultOfHolding.Tests;

/// <summary>One test for each job, run from the stand-in SMAPI console.</summary>
public class JobTests
{
    /// <summary>
    /// The modData key that the day-start and load handling set to "true" on kitchen fridges;
    /// ordinary chests never receive it.
    /// </summary>
    private const string KitchenFridgeKey = "garnovex.VaultOfHolding/KitchenFridge";

    [Fact]
    public void LoadingWritesDefaultConfigAndAppliesPatches()
    {
        Game.NewGame();

        // Compares the written file with a freshly built ModConfig as JSON trees, so the file must
        // hold every default field and nothing more.
        Assert.True(JToken.DeepEquals(JObject.FromObject(new ModConfig()), JObject.Parse(File.ReadAllText(Game.ConfigPath))));
        Assert.Equal(171, Game.Smapi.Containers["bigstone"].GetActualCapacity());
    }

    [Fact]
    public void BigStoneChestHolds171Slots()
    {
        Game.NewGame("open bigstone");
        Chest chest = Game.Smapi.Containers["bigstone"];
        // Each of the 171 spinners must fit, since addItem returns null only when the whole item
        // was stored.
        for (int i = 0; i < 171; i++)
            Assert.Null(chest.addItem(ItemRegistry.Create("(O)686")));

        // Slot 172 does not exist, so the put prints the leftover and the count stays at 171.
        Assert.Contains("Spinner x1 came back.", Game.Run("put 686"));
        Assert.Equal(171, chest.Items.Count);
    }

    [Fact]
    public void KitchenFridgeIsEnlargedButMiniFridgeAndChestAreNot()
    {
        Game.NewGame();

        // Only the farmhouse fridge grows to 1995; the mini-fridge and the plain chest keep the
        // game's 36.
        Assert.Equal(1995, Game.Smapi.Containers["fridge"].GetActualCapacity());
        Assert.Equal(36, Game.Smapi.Containers["minifridge"].GetActualCapacity());
        Assert.Equal(36, Game.Smapi.Containers["chest"].GetActualCapacity());
    }

    [Fact]
    public void FridgeTakesFoodAndSendsStoneBackWithRedMessage()
    {
        string output = Game.NewGame("open fridge", "put 24 5", "put 390");

        Assert.Contains("Parsnip x5 went in.", output);
        Assert.Contains("[red message] Stone is not allowed in the fridge.", output);
        Assert.Contains("Stone x1 came back.", output);
        // With setting 9 off, the fridge refuses the same parsnip it took a moment earlier.
        Assert.Contains("Parsnip x1 came back.", Game.Run("config set 9 false", "put 24"));
    }

    [Fact]
    public void FarmhouseAndCabinFridgesAreMarkedOnLoadAndEachDay()
    {
        Game.NewGame();
        // Swaps in a fresh chest as the fridge of the first building's indoors on location 1, so
        // the test shows that newday marks fridges that did not exist at load.
        Chest newFridge = new("(BC)130");
        ((FarmHouse)Game1.locations[1].buildings[0].GetIndoors()).fridge = newFridge;
        Game.Run("newday");

        foreach (Chest fridge in new[] { Game.Smapi.Containers["fridge"], Game.Smapi.Containers["cabinfridge"], newFridge })
        {
            Assert.True(fridge.fridge.Value);
            Assert.Equal("true", fridge.modData[KitchenFridgeKey]);
        }
        Assert.Empty(Game.Smapi.Containers["chest"].modData);
    }

    [Fact]
    public void ScrollingGridShowsAWindowAndTakesTheRightItem()
    {
        string opened = Game.NewGame("open bigstone", "fill_chest", "look");
        // At 1920x1080 the window is 19 columns by 5 rows, which is 95 slots.
        Assert.Equal((95, 5), (Game.Grid.capacity, Game.Grid.rows));
        Assert.Contains("Arrows drawn: down", opened);
        // Slot 18 ends the first row and slot 94 ends the last, and they get different right
        // neighbours.
        Assert.Equal((88421, 88420), (Game.Grid.inventory[18].rightNeighborID, Game.Grid.inventory[94].rightNeighborID));

        string scrolled = Game.Run("click down", "look");
        Item second = Game.Smapi.Containers["bigstone"].Items[19];
        // One click down moves the window by a row of 19, so slot 0 now shows chest item 19, and
        // slot names hold chest indices.
        Assert.Equal("19", Game.Grid.inventory[0].name);
        Assert.Same(second, Game.Grid.drawnItems[0]);
        Assert.Contains("Arrows drawn: up", scrolled);

        // take 0 removes the item behind window slot 0, not chest item 0.
        Assert.Contains($"The player took {second}.", Game.Run("take 0"));
        Assert.DoesNotContain(second, Game.Smapi.Containers["bigstone"].Items);

        Game.Run("wheel up");
        Assert.Equal("0", Game.Grid.inventory[0].name);
    }

    [Fact]
    public void ConfigMenuSetsSavesAndResets()
    {
        string listed = Game.NewGame("config");
        // Option 1 lists its choices from 3 to 21 in steps of two, with 19 as the default.
        Assert.Contains("1. Maximum Columns: 19 columns max (choices: 3 7 9 11 13 15 17 19 21)", listed);
        Assert.Contains("16. Block Dinosaur Eggs: True", listed);
        Assert.Contains("Custom items override category settings.", listed);

        Game.Run("config set 1 7", "config save");
        // config set only changes memory; config save is what writes ChestColumns to disk.
        Assert.Equal(7, (int)JObject.Parse(File.ReadAllText(Game.ConfigPath))["ChestColumns"]!);

        Assert.Contains("Maximum Columns: 19 columns max", Game.Run("config reset", "config save", "config"));
        Assert.Equal(19, (int)JObject.Parse(File.ReadAllText(Game.ConfigPath))["ChestColumns"]!);
    }

    [Fact]
    public void DumpCookingIngredientsWritesRecipeItemsWithCategoriesExpanded()
    {
        string file = Path.Combine(Constants.GamePath, "diagnostics", "vault-of-holding", "cooking_ingredients.txt");
        // The file is deleted first so that the assertions can only pass on a newly written dump.
        if (File.Exists(file))
            File.Delete(file);
        Game.NewGame("dump_cooking_ingredients");

        string[] lines = File.ReadAllLines(file);
        // Lines are tab-separated: ID, name, a category or type word, type and description. IDs
        // may be qualified like (O)176 or bare like 245.
        Assert.Contains("(O)176\tEgg\tEgg\tObject\tA regular white chicken egg.", lines);
        Assert.Contains("245\tSugar\tIngredients\tObject\tAdds sweetness to pastries and candies.", lines);
        Assert.Contains("# Total unique ingredient types: 7", lines);
    }

    [Fact]
    public void FillChestPutsTwoStacksInAChestAndOneAllowedStackInTheFridge()
    {
        Game.NewGame("open bigstone", "fill_chest", "open fridge", "fill_chest");

        List<Item> chest = Game.Smapi.Containers["bigstone"].Items;
        // The big chest gets eight full 999-parsnip stacks and two of quality 4, and no spinner.
        Assert.Equal(8, chest.Count(item => item.QualifiedItemId == "(O)24" && item.Stack == 999));
        Assert.Equal(2, chest.Count(item => item.QualifiedItemId == "(O)24" && item.Quality == 4));
        Assert.DoesNotContain(chest, item => item.QualifiedItemId == "(O)686");

        List<Item> fridge = Game.Smapi.Containers["fridge"].Items;
        Assert.Equal(4, fridge.Count(item => item.QualifiedItemId == "(O)24"));
        // The fridge gets parsnips but none of the stone, legend or dinosaur egg.
        Assert.DoesNotContain(fridge, item => item.QualifiedItemId is "(O)390" or "(O)163" or "(O)107");
    }

    [Fact]
    public void ClearChestEmptiesTheChestAndClosesItsMenu()
    {
        string output = Game.NewGame("open chest", "put 24", "put 390", "clear_chest");

        // The put items count as the two cleared items, and the chest's menu is closed as well.
        Assert.Contains("Cleared 2 items from chest", output);
        Assert.Empty(Game.Smapi.Containers["chest"].Items);
        Assert.Null(Game1.activeClickableMenu);
    }

    [Fact]
    public void ApiReportsTheLayoutsToAnotherMod()
    {
        // The other mod's report is checked at a 1280x720 viewport, so its layout and capacity are
        // measured at that size.
        string output = Game.NewGame("viewport 1280 720", "api");

        Assert.Contains("State: PASSED", output);
        Assert.Contains("CompactLayout: 12x3 at 1024x640", output);
        Assert.Contains("LiveChestCapacity: 80", output);
    }
}
