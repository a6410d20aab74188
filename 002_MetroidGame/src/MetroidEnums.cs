using System;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public enum CorridorPurpose {
        /// <summary>
        /// This corridor purpose means that it must be connected from the starting room to the ending room
        /// </summary>
        CriticalPath,
        /// <summary>
        /// This corridor purpose means that any portion of it that is not reached by the critical path be used to store
        /// a power up item
        /// </summary>
        ItemPath
    }

    /// <summary>
    /// Represents which side of a door something is on.  Can be used as an indicator of which way it faces.
    /// </summary>
    public enum DoorSide
    {
        Left, Right
    }

    public enum ScrollingType
    {
        /// <summary>
        /// Values start at 1, so a default or zeroed ScrollingType matches neither named member.
        /// </summary>
        Horizontal = 1,
        Vertical = 2
    }

    [Flags]
    public enum RoomBoundaries
    {
        None = 0,
        CapLeft = 1,
        CapRight = 2,
        /// <summary>
        /// DoorLeft includes the CapLeft bit, so a left door also tests true for CapLeft; checking
        /// CapLeft alone cannot tell a cap from a door.
        /// </summary>
        DoorLeft = 1 + 4,
        /// <summary>
        /// DoorRight likewise includes the CapRight bit, so test for DoorRight before CapRight when
        /// the difference matters.
        /// </summary>
        DoorRight = 2 + 8,
        CapTop = 16,
        CapBottom = 32
    }
    public enum DrawGroup
    {
        Background,
        SubBackground,
        MidGround,
        Foreground,
        ForegroundAdditive,
        TilesetGeneration,
        ItemIconGeneration,
        Automap,
        Text
    }

    public enum FootstepSoundIndex
    {
        Footstep01 = 1,
        Footstep02 = 2,
        Footstep03 = 3
    }

    public enum ItemType
    {
        Wieldable, Usable, Equippable, IngredientOnly, Instant
    }

    public interface IItemDrop
    {
        Entity2dComponent Entity { get; set; }
    }

    public interface IPooledObject
    {
        void Initialize(GameObject temporaryParent);
    }

    public interface ITilesetPreparable
    {
        void DoTilesetPreparation();
    }

    internal interface IWorldBuildPostProcessable {
        void DoWorldBuildPostProcessing();
    }

    public interface IDoor
    {
        IDoor OtherSide { get; }
        bool IsOpen { get; set; }
        DoorSide Side { get; }
    }
}
