// Stand-in of the game's menus (the game is not to be had here): only what the mod and the
// stand-in SMAPI console use. Nothing is rendered: a draw records what it would show.
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StardewValley.Objects;

namespace StardewValley.Menus
{
    /// <summary>A clickable area on screen, with its controller neighbours.</summary>
    public class ClickableComponent
    {
        public Rectangle bounds;
        public string name;
        public float scale = 1f;
        public int myID = -1, leftNeighborID = -1, rightNeighborID = -1, upNeighborID = -1, downNeighborID = -1;

        public ClickableComponent(Rectangle bounds, string name)
        {
            this.bounds = bounds;
            this.name = name;
        }

        public bool containsPoint(int x, int y) => this.bounds.Contains(x, y);
    }

    /// <summary>A clickable sprite.</summary>
    public class ClickableTextureComponent : ClickableComponent
    {
        /// <summary>The renderer stand-in: the sprites drawn since the host last cleared it.</summary>
        public static readonly List<ClickableTextureComponent> drawnThisFrame = new();

        public Texture2D texture;
        public Rectangle sourceRect;
        public float baseScale;

        public ClickableTextureComponent(Rectangle bounds, Texture2D texture, Rectangle sourceRect, float scale)
            : base(bounds, "")
        {
            this.texture = texture;
            this.sourceRect = sourceRect;
            this.scale = this.baseScale = scale;
        }

        /// <summary>Grows the sprite a little while the cursor is over it, and shrinks it back to its base scale after.</summary>
        public void tryHover(int x, int y, float maxScaleIncrease = 0.1f)
        {
            this.scale = this.containsPoint(x, y)
                ? Math.Min(this.scale + 0.04f, this.baseScale + maxScaleIncrease)
                : Math.Max(this.scale - 0.04f, this.baseScale);
        }

        public void draw(SpriteBatch b) => drawnThisFrame.Add(this);
    }

    /// <summary>A menu on screen.</summary>
    public abstract class IClickableMenu
    {
        public List<ClickableComponent> allClickableComponents = new();

        public virtual void draw(SpriteBatch b)
        {
        }

        public virtual void receiveLeftClick(int x, int y)
        {
        }

        public void exitThisMenu()
        {
            if (Game1.activeClickableMenu == this)
                Game1.activeClickableMenu = null;
        }
    }

    /// <summary>A grid of item slots over a list of items.</summary>
    public class InventoryMenu : IClickableMenu
    {
        public IList<Item> actualInventory;
        public List<ClickableComponent> inventory = new();
        public int capacity, rows, xPositionOnScreen, yPositionOnScreen, width, height;

        /// <summary>The renderer stand-in: the item each slot showed at the last draw.</summary>
        public List<Item> drawnItems = new();

        /// <summary>Lays out capacity slots in the given rows; each slot is named by its index into actualInventory.</summary>
        public InventoryMenu(int x, int y, IList<Item> actualInventory, int capacity, int rows)
        {
            this.actualInventory = actualInventory;
            this.capacity = capacity;
            this.rows = rows;
            int columns = capacity / rows;
            this.xPositionOnScreen = x;
            this.yPositionOnScreen = y;
            this.width = columns * 64;
            this.height = rows * 64;
            for (int i = 0; i < capacity; i++)
            {
                this.inventory.Add(new ClickableComponent(new Rectangle(x + i % columns * 64, y + i / columns * 64, 64, 64), i.ToString())
                {
                    myID = i,
                    rightNeighborID = i % columns == columns - 1 ? -1 : i + 1
                });
            }
        }

        public bool isWithinBounds(int x, int y)
            => x >= this.xPositionOnScreen && x < this.xPositionOnScreen + this.width && y >= this.yPositionOnScreen && y < this.yPositionOnScreen + this.height;

        /// <summary>Draws each slot with the item at the same position of actualInventory.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void draw(SpriteBatch b, int red, int green, int blue)
            => this.drawnItems = this.inventory.Select((_, i) => i < this.actualInventory.Count ? this.actualInventory[i] : null).ToList();

        /// <summary>Takes the item out of the clicked slot, reading the slot's name as its index into actualInventory.</summary>
        public Item leftClick(int x, int y)
        {
            ClickableComponent slot = this.inventory.FirstOrDefault(slot => slot.containsPoint(x, y));
            if (slot == null)
                return null;
            int index = Convert.ToInt32(slot.name);
            if (index >= this.actualInventory.Count)
                return null;
            Item item = this.actualInventory[index];
            this.actualInventory[index] = null;
            return item;
        }
    }

    /// <summary>A container's menu: its grid above the player's inventory.</summary>
    public class ItemGrabMenu : IClickableMenu
    {
        public InventoryMenu ItemsToGrabMenu;
        public InventoryMenu inventory;
        public object context;
        public Action<Item, Farmer> behaviorOnItemGrab;

        /// <summary>Lays out the container grid from the chest's capacity: 5 rows for a multiple of 5 of at least 70, else 3.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemGrabMenu(IList<Item> inventory, Action<Item, Farmer> behaviorOnItemGrab, object context)
        {
            this.behaviorOnItemGrab = behaviorOnItemGrab;
            this.context = context;
            int capacity = context is Chest chest ? chest.GetActualCapacity() : 36;
            int rows = capacity >= 70 && capacity % 5 == 0 ? 5 : 3;
            this.ItemsToGrabMenu = new InventoryMenu((Game1.uiViewport.Width - capacity / rows * 64) / 2, 64, inventory, capacity, rows);
            this.inventory = new InventoryMenu((Game1.uiViewport.Width - 12 * 64) / 2, this.ItemsToGrabMenu.height + 128, Game1.player.Items, 36, 3);
            this.allClickableComponents.AddRange(this.ItemsToGrabMenu.inventory);
            this.allClickableComponents.AddRange(this.inventory.inventory);
        }

        public override void draw(SpriteBatch b)
        {
            this.ItemsToGrabMenu.draw(b, -1, -1, -1);
            this.inventory.draw(b, -1, -1, -1);
        }

        public override void receiveLeftClick(int x, int y)
        {
            Item item = this.ItemsToGrabMenu.leftClick(x, y);
            if (item != null)
                this.behaviorOnItemGrab?.Invoke(item, Game1.player);
        }

        /// <summary>Moves the player's items onto matching stacks among the first ItemsToGrabMenu.capacity slots.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillOutStacks()
        {
            IList<Item> chestItems = this.ItemsToGrabMenu.actualInventory;
            IList<Item> playerItems = this.inventory.actualInventory;
            for (int i = 0; i < Math.Min(this.ItemsToGrabMenu.capacity, chestItems.Count); i++)
            {
                for (int j = 0; j < playerItems.Count && chestItems[i] != null; j++)
                {
                    if (playerItems[j] != null && chestItems[i].canStackWith(playerItems[j]) && chestItems[i].addToStack(playerItems[j]) <= 0)
                        playerItems[j] = null;
                }
            }
        }
    }
}
