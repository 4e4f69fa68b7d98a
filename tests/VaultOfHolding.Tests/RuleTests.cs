/*
 * Tests the rules the jobs depend on: the fridge filter order and its messages, how stacks merge
 * into a full chest, grid sizing by viewport, the scroll offset and its clamping, and fillstacks
 * reaching hidden rows. It also checks the refusals of the chest commands. Like JobTests, each
 * case starts from NewGame on the shared console, so settings changed by config set last only
 * until the next NewGame.
 */
using System.Text.RegularExpressions;
using StardewModdingAPI;
using StardewValley;
using StardewValley.Objects;

namespace VaultOfHolding.Tests;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void FridgeFilterChecksAllowlistThenBlocklistThenBansThenCategoriesThenEdibility()
    {
        // Stone sits in both list 18 and list 17 and still goes in, so list 18 is checked before
        // list 17; the legend passes despite the legendary-fish ban.
        Game.NewGame("open fridge", "config set 18 (O)390 (O)163", "config set 17 (O)390 (O)24");
        Assert.Contains("Stone x1 went in.", Game.Run("put 390"));
        Assert.Contains("Legend x1 went in.", Game.Run("put 163"));
        string blocked = Game.Run("put 24");
        Assert.Contains("[red message] Parsnip is blocked from the fridge by custom settings.", blocked);
        Assert.Contains("Parsnip x1 came back.", blocked);

        // Emptying both lists lets the built-in bans on legendary fish and dinosaur eggs speak.
        Game.Run("config set 18", "config set 17");
        Assert.Contains("[red message] Legendary fish cannot be stored in the fridge.", Game.Run("put 163"));
        Assert.Contains("[red message] Dinosaur eggs cannot be stored in the fridge.", Game.Run("put 107"));

        // With setting 7 off the tulip is refused but the egg still goes in; with setting 14 also
        // off the egg is refused while the edible cheese is kept.
        Game.Run("config set 7 false");
        Assert.Contains("[red message] Tulip is not allowed in the fridge.", Game.Run("put 591"));
        Assert.Contains("Egg x1 went in.", Game.Run("put 176"));
        Game.Run("config set 14 false");
        Assert.Contains("Egg x1 came back.", Game.Run("put 176"));
        Assert.Contains("Cheese x1 went in.", Game.Run("put 424"));

        Game.Run("close");
        Chest fridge = Game.Smapi.Containers["fridge"];
        // Once the menu is closed, addItem still hands the stone back, but no red message is
        // printed.
        Assert.DoesNotContain("[red message]", Game.Capture(() => Assert.NotNull(fridge.addItem(ItemRegistry.Create("390")))));
    }

    [Fact]
    public void FullBigStoneChestStillMergesIntoAStackWithRoom()
    {
        // 990 parsnips plus 170 spinners fill all 171 slots, leaving room for 9 more parsnips in
        // the first stack only.
        Game.NewGame("open bigstone", "put 24 990");
        Chest chest = Game.Smapi.Containers["bigstone"];
        for (int i = 0; i < 170; i++)
            chest.addItem(ItemRegistry.Create("686"));

        Assert.Contains("Parsnip x9 went in.", Game.Run("put 24 9"));
        Assert.Equal(999, chest.Items[0].Stack);
        // The first stack is now at 999, so a tenth parsnip has nowhere to go.
        Assert.Contains("Parsnip x1 came back.", Game.Run("put 24"));
    }

    [Fact]
    public void GridFitsTheViewportWithThreeColumnsAtLeastAndFiveRowsOnlyWhenWideAndTall()
    {
        // Columns grow with width from a minimum of 3 up to 19 (1088 gives 13, 1120 gives 14).
        // Five rows need at least 14 columns and a height of 720; 719 falls back to 3.
        var cases = new[] { ("400 600", 3, 3), ("1088 1080", 13, 3), ("1120 1080", 14, 5), ("1920 719", 19, 3), ("1920 720", 19, 5) };
        foreach ((string viewport, int columns, int rows) in cases)
        {
            Game.NewGame($"viewport {viewport}", "open bigstone");
            Assert.Equal((columns * rows, rows), (Game.Grid.capacity, Game.Grid.rows));
        }

        Game.NewGame("config set 2 3", "open bigstone");
        // Setting 2 at 3 gives 3 rows of 19 columns, which is 57 slots.
        Assert.Equal((57, 3), (Game.Grid.capacity, Game.Grid.rows));
    }

    [Fact]
    public void DrawClampsTheOffsetToTheLastPageAndNamesEmptySlotsMaxValue()
    {
        // The second wheel down still shows chest item 19 in slot 0, so the offset is clamped to
        // the last page.
        Game.NewGame("open bigstone", "fill_chest", "wheel down", "wheel down");
        Assert.Equal("19", Game.Grid.inventory[0].name);
        // Slots past the last item are named int.MaxValue, and take on one of them removes
        // nothing.
        Assert.Equal(int.MaxValue.ToString(), Game.Grid.inventory[94].name);
        Assert.Contains("Nothing was taken.", Game.Run("take 94"));

        Game.Run("wheel up", "wheel up");
        Assert.Equal("0", Game.Grid.inventory[0].name);
    }

    [Fact]
    public void MenuKeepsTheGameCapacityForMiniFridgeAndOrdinaryChest()
    {
        foreach (string container in new[] { "minifridge", "chest" })
        {
            Game.NewGame($"open {container}");
            // Both keep the game's 36 slots in 3 rows, while the kitchen fridge gets the full
            // 95-slot window.
            Assert.Equal((36, 3), (Game.Grid.capacity, Game.Grid.rows));
        }

        Game.NewGame("open fridge");
        Assert.Equal((95, 5), (Game.Grid.capacity, Game.Grid.rows));
    }

    [Fact]
    public void ReopeningTheSameChestKeepsTheOffsetAndAnotherMenuResetsIt()
    {
        Game.NewGame("open bigstone", "fill_chest", "click down", "take 0");
        // Taking an item leaves the window at row 19; after close and reopen it starts at 0 again.
        Assert.Equal("19", Game.Grid.inventory[0].name);

        Game.Run("close", "open bigstone");
        Assert.Equal("0", Game.Grid.inventory[0].name);
    }

    [Fact]
    public void ArrowsStopAtTheFirstAndLastRow()
    {
        Game.NewGame("open bigstone", "fill_chest", "click down");
        // A click past the last row prints no drumkit6 and leaves the window where it was; the
        // same holds at the top.
        Assert.DoesNotContain("drumkit6", Game.Run("click down"));
        Assert.Equal("19", Game.Grid.inventory[0].name);

        Game.Run("click up");
        Assert.DoesNotContain("drumkit6", Game.Run("click up"));
        Assert.Equal("0", Game.Grid.inventory[0].name);
    }

    [Fact]
    public void FillStacksReachesItemsInHiddenRows()
    {
        // A 400x600 viewport gives a 3x3 window, so the parsnip added tenth sits at index 9,
        // outside the view.
        Game.NewGame("viewport 400 600", "open bigstone");
        Chest chest = Game.Smapi.Containers["bigstone"];
        foreach (string id in new[] { "613", "176", "184", "194", "245", "424", "591", "16", "145", "24" })
            chest.addItem(ItemRegistry.Create(id));

        Game.Run("fillstacks");
        // The chest's single parsnip grows to 31 and the player keeps none, so all 30 of the
        // player's parsnips moved while the window stayed at 9 slots.
        Assert.Equal(31, chest.Items[9].Stack);
        Assert.DoesNotContain(Game1.player.Items, item => item?.QualifiedItemId == "(O)24");
        Assert.Equal(9, Game.Grid.capacity);
    }

    [Fact]
    public void ChestCommandsRefuseWithoutASaveOrAnOpenChest()
    {
        Game.NewGame();
        // The save is loaded but marked not ready, so both commands must refuse before looking for
        // a chest.
        Context.IsWorldReady = false;
        Assert.Equal(2, Regex.Matches(Game.Run("fill_chest", "clear_chest"), "World is not ready. Please load a save first.").Count);

        Game.NewGame();
        Assert.Equal(2, Regex.Matches(Game.Run("fill_chest", "clear_chest"), "No chest is open. Please open a chest first.").Count);
    }
}
