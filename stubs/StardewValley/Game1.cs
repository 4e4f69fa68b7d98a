// Stand-in of the game's global state, content and locations (the game is not to be had here):
// only what the mod and the stand-in SMAPI console use.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using StardewValley.Menus;
using StardewValley.Objects;

namespace StardewValley
{
    /// <summary>The game's global state.</summary>
    public static class Game1
    {
        public static IClickableMenu activeClickableMenu;
        public static Rectangle uiViewport = new(0, 0, 1920, 1080);
        public static List<GameLocation> locations = new();
        public static Farmer player = new();
        public static LocalizedContentManager content = new();

        /// <summary>The cursor sprite sheet; nothing is rendered here, so it stays unloaded.</summary>
        public static Texture2D mouseCursors;

        public static void showRedMessage(string message) => Console.WriteLine($"[red message] {message}");

        public static void playSound(string cueName) => Console.WriteLine($"[sound] {cueName}");
    }

    /// <summary>Loads assets from the Content folder beside the game.</summary>
    public class LocalizedContentManager
    {
        private readonly Dictionary<string, object> loaded = new();

        /// <summary>Reads Content/{assetName}.json once and keeps it.</summary>
        public T Load<T>(string assetName)
        {
            if (!this.loaded.TryGetValue(assetName, out object asset))
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(Game1).Assembly.Location), "Content", assetName + ".json");
                this.loaded[assetName] = asset = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            return (T)asset;
        }
    }

    public static class Utility
    {
        /// <summary>Converts screen pixels to UI pixels; the UI scale is 1 here, so they are the same.</summary>
        public static Vector2 ModifyCoordinatesForUIScale(Vector2 coordinates) => coordinates;
    }

    /// <summary>A place in the world, with the buildings placed in it.</summary>
    public class GameLocation
    {
        public string Name;
        public List<Buildings.Building> buildings = new();
    }
}

namespace StardewValley.Buildings
{
    /// <summary>A building placed in a location; a cabin's interior is not in <see cref="Game1.locations"/>.</summary>
    public class Building
    {
        public GameLocation indoors;

        public GameLocation GetIndoors() => this.indoors;
    }
}

namespace StardewValley.Locations
{
    /// <summary>A farmhouse or cabin, with its kitchen fridge.</summary>
    public class FarmHouse : GameLocation
    {
        public Chest fridge;

        public Chest GetFridge(bool onlyUnlocked = true) => this.fridge;
    }
}
