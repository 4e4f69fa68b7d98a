// Stand-in of SMAPI's events (SMAPI is not to be had here): the host raises them by invoking the
// handler fields that mods add to.
using Microsoft.Xna.Framework.Graphics;
using StardewValley.Menus;

namespace StardewModdingAPI.Events
{
    public sealed record GameLaunchedEventArgs;

    public sealed record SaveLoadedEventArgs;

    public sealed record DayStartedEventArgs;

    public sealed record MenuChangedEventArgs(IClickableMenu OldMenu, IClickableMenu NewMenu);

    public sealed record RenderedActiveMenuEventArgs(SpriteBatch SpriteBatch);

    public sealed record ButtonPressedEventArgs(SButton Button, ICursorPosition Cursor);

    /// <summary>
    /// Carries only Delta, whereas SMAPI's own arguments also give the cursor position and the old
    /// and new wheel values.
    /// </summary>
    public sealed record MouseWheelScrolledEventArgs(int Delta);

    public sealed class ModEvents
    {
        public readonly GameLoopEvents GameLoop = new();
        public readonly DisplayEvents Display = new();
        public readonly InputEvents Input = new();
    }

    public sealed class GameLoopEvents
    {
        public EventHandler<GameLaunchedEventArgs> GameLaunched;
        public EventHandler<SaveLoadedEventArgs> SaveLoaded;
        public EventHandler<DayStartedEventArgs> DayStarted;
    }

    public sealed class DisplayEvents
    {
        public EventHandler<MenuChangedEventArgs> MenuChanged;
        public EventHandler<RenderedActiveMenuEventArgs> RenderedActiveMenu;
    }

    public sealed class InputEvents
    {
        public EventHandler<ButtonPressedEventArgs> ButtonPressed;
        public EventHandler<MouseWheelScrolledEventArgs> MouseWheelScrolled;
    }
}
