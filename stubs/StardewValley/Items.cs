// Stand-in of the game's items, chests and item data (the game is not to be had here): only what
// the mod and the stand-in SMAPI console use, doing the plain work that the game does.
using System.Runtime.CompilerServices;
using Netcode;
using StardewValley.GameData.BigCraftables;
using StardewValley.GameData.Objects;
using StardewValley.Inventories;
using StardewValley.Menus;

namespace Netcode
{
    /// <summary>A synchronised boolean field.</summary>
    public class NetBool
    {
        public bool Value { get; set; }
    }
}

namespace StardewValley.GameData.Objects
{
    /// <summary>An entry of Data/Objects.</summary>
    public class ObjectData
    {
        public string DisplayName;
        public string Description;
        public int Category;
        public int Edibility = -300;
    }
}

namespace StardewValley.GameData.BigCraftables
{
    /// <summary>An entry of Data/BigCraftables.</summary>
    public class BigCraftableData
    {
        public string DisplayName;
        public string Description;
    }
}

namespace StardewValley.Inventories
{
    /// <summary>A list of item slots; a slot may be null.</summary>
    public class Inventory : List<Item>
    {
    }
}

namespace StardewValley
{
    /// <summary>An item in the world or in an inventory.</summary>
    public class Item
    {
        public string QualifiedItemId { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int Category { get; set; }
        public int Stack { get; set; } = 1;
        public int Quality { get; set; }
        public readonly Dictionary<string, string> modData = new();

        /// <summary>Tackle and furniture don't stack; everything else stacks to 999.</summary>
        public virtual int maximumStackSize() => this.Category is Object.tackleCategory or Object.furnitureCategory ? 1 : 999;

        public virtual bool canStackWith(Item other)
            => other != null && other.QualifiedItemId == this.QualifiedItemId && other.Quality == this.Quality && this.maximumStackSize() > 1;

        public virtual string getDescription() => this.Description;

        /// <summary>Moves as much of the other stack onto this one as fits; returns how many are left in it.</summary>
        public int addToStack(Item other)
        {
            int moved = Math.Min(other.Stack, this.maximumStackSize() - this.Stack);
            this.Stack += moved;
            other.Stack -= moved;
            return other.Stack;
        }

        public override string ToString() => $"{this.DisplayName}{(this.Quality > 0 ? $" (quality {this.Quality})" : "")} x{this.Stack}";
    }

    /// <summary>An object item: crops, fish, goods, big craftables, furniture.</summary>
    public class Object : Item
    {
        public const int FishCategory = -4, EggCategory = -5, MilkCategory = -6, CookingCategory = -7, bigCraftableCategory = -9,
            sellAtPierresAndMarnies = -18, tackleCategory = -22, furnitureCategory = -24, ingredientsCategory = -25,
            artisanGoodsCategory = -26, SyrupCategory = -27, monsterLootCategory = -28, VegetableCategory = -75,
            FruitsCategory = -79, flowersCategory = -80, GreensCategory = -81;

        public int Edibility = -300;
        public readonly NetBool bigCraftable = new();
    }

    /// <summary>The player.</summary>
    public class Farmer
    {
        public Inventory Items { get; } = new();
    }

    /// <summary>Creates items from the Content data.</summary>
    public static class ItemRegistry
    {
        /// <summary>Creates an item from a qualified ID such as (O)24, (BC)130 or (F)0; an ID with no prefix is an object.</summary>
        public static Item Create(string itemId, int amount = 1, int quality = 0)
        {
            string qualifiedId = itemId.StartsWith('(') ? itemId : "(O)" + itemId;
            int split = qualifiedId.IndexOf(')') + 1;
            string key = qualifiedId[split..];
            Object item = qualifiedId[..split] switch
            {
                "(O)" => FromObjectData(Game1.content.Load<Dictionary<string, ObjectData>>("Data/Objects")[key]),
                "(BC)" => FromBigCraftableData(Game1.content.Load<Dictionary<string, BigCraftableData>>("Data/BigCraftables")[key]),
                "(F)" => new Object { DisplayName = Game1.content.Load<Dictionary<string, string>>("Data/Furniture")[key].Split('/')[0], Category = Object.furnitureCategory },
                _ => throw new KeyNotFoundException($"No item type matches '{itemId}'.")
            };
            item.QualifiedItemId = qualifiedId;
            item.Stack = amount;
            item.Quality = quality;
            return item;
        }

        private static Object FromObjectData(ObjectData data)
            => new() { DisplayName = data.DisplayName, Description = data.Description, Category = data.Category, Edibility = data.Edibility };

        private static Object FromBigCraftableData(BigCraftableData data)
        {
            Object item = new() { DisplayName = data.DisplayName, Description = data.Description, Category = Object.bigCraftableCategory };
            item.bigCraftable.Value = true;
            return item;
        }
    }
}

namespace StardewValley.Objects
{
    /// <summary>A chest or fridge placed in the world, holding items.</summary>
    public class Chest : Object
    {
        public readonly NetBool fridge = new();

        public Inventory Items { get; } = new();

        public Chest(string qualifiedItemId)
        {
            Item data = ItemRegistry.Create(qualifiedItemId);
            this.QualifiedItemId = data.QualifiedItemId;
            this.DisplayName = data.DisplayName;
            this.Category = data.Category;
            this.bigCraftable.Value = true;
        }

        public Inventory GetItemsForPlayer() => this.Items;

        /// <summary>The number of slots the chest holds.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetActualCapacity() => 36;

        /// <summary>Merges the item into stacks with room, then puts the rest in a free slot; returns what is left, or null.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Item addItem(Item item)
        {
            foreach (Item stack in this.Items)
            {
                if (stack != null && stack.canStackWith(item) && stack.addToStack(item) <= 0)
                    return null;
            }

            if (this.Items.Count(slot => slot != null) >= this.GetActualCapacity())
                return item;
            int free = this.Items.IndexOf(null);
            if (free >= 0)
                this.Items[free] = item;
            else
                this.Items.Add(item);
            return null;
        }

        /// <summary>Opens this chest's menu.</summary>
        public void ShowMenu() => Game1.activeClickableMenu = new ItemGrabMenu(this.GetItemsForPlayer(), this.grabItemFromChest, this);

        /// <summary>Gives an item taken out of the chest menu to the player, closes the gap and reopens the menu.</summary>
        public void grabItemFromChest(Item item, Farmer who)
        {
            who.Items.Add(item);
            this.Items.RemoveAll(slot => slot == null);
            this.ShowMenu();
        }
    }
}
