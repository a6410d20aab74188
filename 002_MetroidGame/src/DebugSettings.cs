/*
 * Global, mutable debug switches with their defaults, kept as plain static fields so any code can
 * read them and changing a default here changes the behaviour of the whole game from startup.
 */
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public static class DebugSettings
    {
        public static bool LoadTestScreen = false;
        public static bool LoadGameplayScreen = false;
        public static string TestMapRoomSearch = "Gauntlet";
        /// <summary>
        /// Nullable, so "no scroll type" can be expressed apart from the two real values.
        /// </summary>
        public static ScrollingType? TestMapScrollType = ScrollingType.Horizontal;
        public static bool DebugCommandsEnabled = false;
        public static bool DebugHudEnabled = true;
        public static bool SuperGuns = false;
        public static bool PlayerInvincible = false;
        /// <summary>
        /// Nullable, so "no seed given" is distinct from every integer seed.
        /// </summary>
        public static int? MapSeed = null;
        public static bool RevealMap = false;
        public static bool DisableAutoRemapOnFailure = false;
        public static bool DrawTestTile = false;
        public static string TestTileSheet = "Enemies";
        public static string TestTileTextureName = "SpikeFish_0000";
        public static Point TestTilePosition = new Point(10, 11);
        public static bool RandomizeRoomTint = false;
        public static bool DrawPhysicsEntities = false;
        public static bool DumpFramesToPng = false;
        public static bool ForceToReach = false;
        public static bool FullScreen = false;
        public static bool ReduceResolution = false;
        public static bool ReduceTo30Fps = false;
        public static int TileDisplayResolution = 64;
        public static bool ShowFps = false;
    }
}
