/*
 * Builds a game world in two stages: it randomly lays out corridors of rooms in a shared map
 * template, then turns every non-empty template cell into a live Room with tiles and objects.
 * CreateWorld lays a critical path of zigzagging corridors from a starting room, caps it with a
 * one-room win corridor, and branches item paths off the critical path. CreateTestWorld fills one
 * five-room corridor with definitions matched by a debug search string. Both assign each room an
 * object layer and call InstantiateTemplate, which calls CreateRoom per cell. CreateRoom places
 * tiles and objects by passing layer values through CreateObject, whose random item pool and last
 * seed stay in static state until Clear is called.
 */
namespace MetroidGame
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TalneTix.GameFramework;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Stateless callers share one static template, seed and item pool, so world builds must not
    /// overlap.
    /// </summary>
    public static class WorldBuilder
    {
        #region private members

        /// <summary>
        /// Reused for every build and emptied with Clear at the start of CreateWorld and
        /// CreateTestWorld, so it only holds the most recent layout.
        /// </summary>
        private static MapTemplate m_MapTemplate = new MapTemplate();
        /// <summary>
        /// -1 means no seed has been applied yet. Once any seed is applied, each later CreateWorld
        /// reseeds from the current random stream, so a whole series of worlds follows from the
        /// first seed.
        /// </summary>
        private static int m_LastSeed = -1;

        /// <summary>
        /// In tiles from the starting room's top-left corner, scaled by Tile.SIZE in
        /// InstantiateTemplate to get the player's spawn point.
        /// </summary>
        private static readonly Vector2 PLAYER_START_TILE_OFFSET = new Vector2(11.5f, 10);

        // Maps corridor size to the percentage chance of choosing that size (3 rooms == 25% chance)
        private static readonly Dictionary<int, int> CORRIDOR_SIZE_DISTRIBUTION =
            new Dictionary<int, int>
            {
                { 1, 20 },
                { 2, 25 },
                { 3, 25 },
                { 4, 15 },
                { 5, 5 }
            };

        // Constants
        /// <summary>
        /// Number of empty spaces in the room in which a crate can spawn.
        /// </summary>
        private const double CRATE_SPOTS_PER_ROOM = 3.0;

        /// <summary>
        /// About 33.3 percent, which CreateObject divides across CRATE_SPOTS_PER_ROOM spots.
        /// </summary>
        private const double ODDS_ROOM_HAS_CRATE = 100.0 / 3.0;

        // Maps crate item count to the relative weight of that number of items being dropped by a crate
        private static readonly Dictionary<int, int> CRATE_ITEM_COUNT_DISTRIBUTION =
            new Dictionary<int, int>
            {
                { 1, 188 },
                { 2, 5 },
                { 3, 4 },
                { 4, 2 },
                { 5, 1 }
            };

        /// <summary>
        /// Bounds for the critical path's room budget, drawn once per CreateWorld.
        /// </summary>
        private const int CRITICAL_PATH_ROOMS_MIN = 10;
        private const int CRITICAL_PATH_ROOMS_MAX = 15;
        private const int ITEM_PATHS_MIN = 2;
        private const int ITEM_PATHS_MAX = 4;
        private const int ITEM_PATH_LENGTH_MIN = 2;
        private const int ITEM_PATH_LENGTH_MAX = 4;
        /// <summary>
        /// A percentage spread over the non-final rooms of an item path, so longer paths give each
        /// room a smaller chance.
        /// </summary>
        private const float ITEM_MID_PATH_CHANCE = 5.0f;

        /// <summary>
        /// Lazily built item-id pool for layer value 101. It survives between worlds until Clear
        /// sets it to null, so a single-use id taken in one world stays missing in later ones.
        /// </summary>
        private static List<int> m_RandomizedItemIds;

        /// <summary>
        /// Ids that leave the pool the first time they are drawn; ids not listed here can be drawn
        /// any number of times.
        /// </summary>
        private static List<int> m_SingleUseItemIds;

        #endregion

        /// <summary>
        /// Resetting the seed to -1 lets the next CreateWorld apply DebugSettings.MapSeed again,
        /// and nulling the pool makes CreateObject rebuild it in full.
        /// </summary>
        public static void Clear()
        {
            m_RandomizedItemIds = null;
            m_LastSeed = -1;
        }

        /// <summary>
        /// Turns one template cell into a Room: main-layer tiles first, then cap tiles, then door
        /// tiles over the same edge areas, then objects, then per-object post-processing. Each
        /// later layer only overwrites cells where it has a positive value, so the order decides
        /// which tile wins.
        /// </summary>
        public static Room CreateRoom(RoomConfiguration configuration, World world)
        {
            Room room = new Room(world) { ParentWorld = world, GridPosition = configuration.GridPosition, ScrollType = configuration.Corridor.ScrollType,
                                          Definition = configuration.Definition, Boundaries = configuration.Boundaries,
                                          ObjectLayerIndex = configuration.ObjectLayerIndex };
            // Registers the room in the world grid, indexed row first, before any tiles are made.
            world.Rooms[configuration.GridPosition.Y, configuration.GridPosition.X] = room;
            // Each grid step moves the room by Room.PIXEL_SIZE from World.TOP_LEFT.
            room.TopLeft = World.TOP_LEFT + new Vector2(configuration.GridPosition.X, configuration.GridPosition.Y) * Room.PIXEL_SIZE;

            if (configuration.Definition.CorridorType.Theme.Tint.HasValue)
            {
                room.TileTint = configuration.Definition.CorridorType.Theme.Tint;
            }

            // Runs after the theme tint, so the debug tint replaces it. Brightness is drawn from
            // 0.5 to 1 while hue and saturation cover the full range.
            if (DebugSettings.RandomizeRoomTint)
            {
                room.TileTint = ColorUtilities.HsvToRgb(RandomUtilities.Between(0f, 1f), 
                                           RandomUtilities.Between(0f, 1f),
                                           RandomUtilities.Between(0.5f, 1f));
            }

            if (configuration.Definition.CorridorType.LightColor.HasValue)
            {
                room.LightColor = configuration.Definition.CorridorType.LightColor.Value;
            }

            // Add tiles
            RoomDefinition definition = configuration.Definition;
            // Passing null as the area covers the whole room.
            CreateOrOverwriteTiles(definition.MainLayer, room, null);

            if (room.ScrollType == ScrollingType.Horizontal)
            {
                // Caps depend on scroll type: horizontal rooms only take left and right caps,
                // vertical rooms only top and bottom.
                if (configuration.Boundaries.HasFlag(RoomBoundaries.CapLeft))
                {
                    CreateOrOverwriteTiles(definition.CapsLayer, room, Room.CAP_LEFT_AREA);
                }

                if (configuration.Boundaries.HasFlag(RoomBoundaries.CapRight))
                {
                    CreateOrOverwriteTiles(definition.CapsLayer, room, Room.CAP_RIGHT_AREA);
                }
            }
            else if (room.ScrollType == ScrollingType.Vertical)
            {
                if (configuration.Boundaries.HasFlag(RoomBoundaries.CapTop))
                {
                    CreateOrOverwriteTiles(definition.CapsLayer, room, Room.CAP_TOP_AREA);
                }

                if (configuration.Boundaries.HasFlag(RoomBoundaries.CapBottom))
                {
                    CreateOrOverwriteTiles(definition.CapsLayer, room, Room.CAP_BOTTOM_AREA);
                }
            }

            // Doors are written for either scroll type into the left and right cap areas, after
            // the caps, so door tiles replace cap tiles where both are set.
            if (configuration.Boundaries.HasFlag(RoomBoundaries.DoorLeft))
            {
                CreateOrOverwriteTiles(definition.DoorsLayer, room, Room.CAP_LEFT_AREA);
            }

            if (configuration.Boundaries.HasFlag(RoomBoundaries.DoorRight))
            {
                CreateOrOverwriteTiles(definition.DoorsLayer, room, Room.CAP_RIGHT_AREA);
            }

            if (definition.IsStartingRoom && DebugSettings.DrawTestTile && definition.ObjectLayers.Count > 0)
            {
                // This writes into the definition's own object-layer array, so the 199 stays there
                // for every later room built from that definition and layer index.
                definition.ObjectLayers[configuration.ObjectLayerIndex][DebugSettings.TestTilePosition.Y, DebugSettings.TestTilePosition.X] = 199;
            }

            // Add objects
            if (definition.ObjectLayers.Count > 0)
            {
                // The layer index was picked earlier when the template was finalised, or randomly
                // in ReloadRoom.
                CreateObjectLayer(definition.ObjectLayers[configuration.ObjectLayerIndex], room);
            }

            // Do world-build post-processing
            foreach (GameObject gameObject in room.Children)
            {
                // Runs only after all tiles and objects exist, so an object's post-processing can
                // see the whole room.
                IWorldBuildPostProcessable postProcessable = gameObject as IWorldBuildPostProcessable;
                if (postProcessable != null)
                {
                    postProcessable.DoWorldBuildPostProcessing();
                }
            }

            room.Remove();

            return room;
        }

        /// <summary>
        /// Creates a new object from a value used in a room's layer definition.
        /// </summary>
        /// <param name="tileType">Tile type.</param>
        /// <param name="parent">Parent object.</param>
        /// <returns>An object of the specified type.</returns>
        public static I2dPositionable CreateObject(int tileType, GameObject parent)
        {
            // When the parent sits under a TilesetGenerator, values 101 and 102 produce
            // placeholder RandomItem and Crate objects instead of rolling a random item or a
            // crate.
            bool usingCustomWorldEditor = false;
            if (parent.NearestObject<TilesetGenerator>() != null)
            {
                usingCustomWorldEditor = true;
            }

            // White is the default. Only a Room parent with a tint passes its tint on, and only
            // the static block and pole tiles use it.
            Vector4 tintValue = Color.White.ToVector4();
            Room parentRoom = parent as Room;
            if (parentRoom != null && parentRoom.TileTint != null)
            {
                tintValue = parentRoom.TileTint.Value;
            }

            // Initialize randomized item pool, if necessary
            if (m_RandomizedItemIds == null)
            {
                // 116 and 119 are listed twice, so the pool holds two entries for each of them.
                m_RandomizedItemIds = new List<int> { 112,
                                                      113,
                                                      114,
                                                      116, 116,
                                                      119, 119
                                                    };

                // Only 114 of these is in the pool, so a draw of 114 removes it for the rest of
                // the pool's life.
                m_SingleUseItemIds = new List<int> { 111, 114 };
            }

            switch (tileType)
            {
                case 2:
                    return new StaticTile(parent, "OverworldBlock01") { Tint = tintValue };
                case 3:
                    return new StaticTile(parent, "OverworldBlock02") { Tint = tintValue };
                case 4:
                    return new StaticTile(parent, "OverworldBlock03") { Tint = tintValue };
                case 5:
                    return new StaticTile(parent, "OverworldBlock04") { Tint = tintValue };
                case 6:
                    return new StaticTile(parent, "OverworldBlock05") { Tint = tintValue };
                case 7:
                    return new StaticTile(parent, "PoleVertical") { Tint = tintValue };

                case 11:
                    return new LavaTile01(parent);

                case 21:
                    return new Door1(parent, DoorSide.Left);
                case 22:
                    return new Door1(parent, DoorSide.Right);

                case 31:
                    return new Light01(parent) { Color = new Vector4(1.0f, 1.0f, 1.0f, 0.4f) };
                case 32:
                    return new Light01(parent) { Color = new Vector4(0.0f, 1.0f, 0.0f, 1.5f) };
                case 33:
                    return new Light01(parent) { Color = new Vector4(1.0f, 0.5f, 0.0f, 1.5f) };

                case 61:
                    return new Crawler(parent);
                case 62:
                    return new FireBarnacle(parent);
                case 63:
                    return new SpikeFish(parent);

                case 101:
                    if (usingCustomWorldEditor)
                    {
                        return new RandomItem(parent);
                    }
                    else
                    {
                        // Get random item and remove it from the pool
                        int randomlyChosenId = m_RandomizedItemIds.FromList();
                        // List.Remove removes only one occurrence of the value.
                        if (m_SingleUseItemIds.Contains(randomlyChosenId))
                        {
                            m_RandomizedItemIds.Remove(randomlyChosenId);
                        }

                        // Recurses with the drawn id so the pickup is built by its own case below.
                        return CreateObject(randomlyChosenId, parent);
                    }
                case 102:
                    if (usingCustomWorldEditor)
                    {
                        return new Crate(parent);
                    }
                    else
                    {
                        // Rooms have a 2/3 chance to not receive a crate
                        const double cratePlacementChance = ODDS_ROOM_HAS_CRATE / CRATE_SPOTS_PER_ROOM;
                        // The per-spot chance is (100 / 3) / 3, about 11.1 percent. Returning null
                        // leaves the spot empty, and callers skip null results.
                        if (!cratePlacementChance.PercentChance())
                        {
                            return null;
                        }

                        Crate crate = new Crate(parent);

                        // Add items
                        int randomItemCount = CRATE_ITEM_COUNT_DISTRIBUTION.FromDistribution();
                        // With weights 188, 5, 4, 2 and 1 out of 200, a crate usually holds one
                        // item: 94 percent one, 2.5 percent two, and 0.5 percent five.
                        for (int i = 0; i < randomItemCount; ++i)
                        {
                            // The switch covers 1 through 4, one case per drop type, each taken
                            // from ObjectPool.
                            int randomItemIndex = RandomUtilities.Between(1, 4);
                            switch (randomItemIndex)
                            {
                                case 1:
                                    crate.Loot.Add(ObjectPool.Take<ItemDrop<AmmoReplicator>>());
                                    break;
                                case 2:
                                    crate.Loot.Add(ObjectPool.Take<ItemDrop<Phosphor>>());
                                    break;
                                case 3:
                                    crate.Loot.Add(ObjectPool.Take<ItemDrop<Silicate>>());
                                    break;
                                case 4:
                                    crate.Loot.Add(ObjectPool.Take<ItemDrop<Textile>>());
                                    break;
                            }
                        }

                        return crate;
                    }

                case 111:
                    return ItemPickup.Create<LavaSuit>(parent);

                case 112:
                    return ItemPickup.Create<AmmoReplicator>(parent);

                case 113:
                    return ItemPickup.Create<EnergyTank>(parent);

                case 114:
                    return ItemPickup.Create<Map>(parent);

                case 115:
                    return null;

                case 116:
                    return ItemPickup.Create<ChainBullets>(parent);

                case 117:
                    return ItemPickup.Create<CrawlerBeam>(parent);

                case 118:
                    return ItemPickup.Create<RockGun>(parent);
                
                case 119:
                    return ItemPickup.Create<SpreadShot>(parent);
                
                case 199:
                    return new TestTile(parent, DebugSettings.TestTileSheet, DebugSettings.TestTileTextureName);
            }

            // Values with no case, such as 0, and value 115 both yield null, so no object is
            // placed.
            return null;
        }

        /// <summary>
        /// Lays out the whole map template by random choice, then builds the live world from it
        /// through InstantiateTemplate.
        /// </summary>
        public static void CreateWorld(ref World world)
        {
            // Example: with MapSeed set to 42 on the first call, the generator is seeded with 42
            // and m_LastSeed becomes 42. The next call takes the else branch and reseeds from a
            // value drawn out of that stream. Without a MapSeed, the first call leaves the
            // generator unseeded.
            if (DebugSettings.MapSeed.HasValue && m_LastSeed == -1)
            {
                RandomUtilities.Seed(DebugSettings.MapSeed.Value);
                m_LastSeed = DebugSettings.MapSeed.Value;
            }
            else if (m_LastSeed != -1)
            {
                m_LastSeed = RandomUtilities.Between(0, int.MaxValue);
                RandomUtilities.Seed(m_LastSeed);
            }

            // Must run before any definitions are filtered below.
            MapDatabase.InitializePerWorldValues();

            m_MapTemplate.Clear();

            // This budget counts rooms and not corridors. Each corridor's size is subtracted from
            // it, so the loop stops once it reaches zero or below.
            int roomsRemaining = RandomUtilities.Between(CRITICAL_PATH_ROOMS_MIN, CRITICAL_PATH_ROOMS_MAX);
            Corridor startCorridor = m_MapTemplate.TryCreateCorridor(null, ScrollingType.Horizontal,
                                                                     CORRIDOR_SIZE_DISTRIBUTION.FromDistribution(), roomsRemaining * 2);
            // Requiring HasStartingRooms lets the entrance room be swapped for a starting room of
            // the same corridor type just below.
            startCorridor.RandomizeRooms(MapDatabase.RoomDefinitions.Where(rd => rd.CorridorType.HasStartingRooms && !rd.IsStartingRoom
                                                                             && rd.ScrollType == ScrollingType.Horizontal && !rd.IsItemRoom && !rd.IsWinRoom));

            // Only the entrance room becomes a starting room, so InstantiateTemplate finds exactly
            // one spawn point in this layout.
            startCorridor.EntranceRoom.Definition = startCorridor.EntranceRoom.Definition.CorridorType.RoomDefinitions
                                                                  .Where(rd => rd.IsStartingRoom)
                                                                  .RandomElement();
            // The first corridor also counts toward the budget.
            roomsRemaining -= startCorridor.Rooms.Count;

            ScrollingType scrollingType = ScrollingType.Horizontal;

            Corridor previousCorridor = startCorridor;
            // A failed TryCreateCorridor returns null and spends nothing, so the next pass retries
            // with a new size, a new exit and possibly a flipped scroll type.
            while (roomsRemaining > 0)
            {
                // Switch scrolling types frequently to build a zigzag path
                if (RandomUtilities.PercentChance(90.0))
                {
                    if (scrollingType == ScrollingType.Horizontal)
                    { 
                        scrollingType = ScrollingType.Vertical;
                    }
                    else
                    {
                        scrollingType = ScrollingType.Horizontal;
                    }
                }

                // Keeps only exits that tie on both the largest empty-space group and the greatest
                // distance from the entrance, then picks one of them at random.
                CorridorExit exit = previousCorridor.AvailableExits.Where((ce) =>
                {
                    return ((ce.DestinationRoom.EmptySpaceGroup.Size == previousCorridor.AvailableExits.Max(ae => ae.DestinationRoom.EmptySpaceGroup.Size)) &&
                        (ce.DistanceFromEntrance == previousCorridor.AvailableExits.Max(ae => ae.DistanceFromEntrance)));
                }).RandomElement();

                int corridorSize = CORRIDOR_SIZE_DISTRIBUTION.FromDistribution();

                // The last argument is twice the remaining budget. For example, 6 rooms left
                // passes 12.
                Corridor corridor = m_MapTemplate.TryCreateCorridor(exit, scrollingType, corridorSize, roomsRemaining * 2);
                if (corridor != null)
                {
                    corridor.Purpose = CorridorPurpose.CriticalPath;

                    // Keeps every critical-path corridor in the start corridor's theme. Win-room
                    // corridor types are excluded because the win room is placed on its own.
                    CorridorType corridorType = (from ct
                                                  in MapDatabase.CorridorTypes
                                                  where (ct.Theme == startCorridor.EntranceRoom.Definition.CorridorType.Theme)
                                                  && (ct.HasScrollType(scrollingType))
                                                  && !ct.HasWinRooms
                                                  select ct).RandomElement();
                    
                    corridor.RandomizeRooms(corridorType.RoomDefinitions.Where(rd => ((rd.ScrollType == scrollingType)
                                                                                     && !rd.IsItemRoom
                                                                                     && !rd.IsStartingRoom
                                                                                     && !rd.IsWinRoom)));
                    // A corridor larger than the budget drives it negative, which also ends the
                    // loop.
                    roomsRemaining -= corridor.Rooms.Count;
                    previousCorridor = corridor;
                }
            }

            // Create win corridor
            CorridorExit winExit = (from CorridorExit ce
                                    in previousCorridor.AvailableExits
                                    where (ce.DestinationRoom.EmptySpaceGroup.Size == previousCorridor.AvailableExits.Max(ae => ae.DestinationRoom.EmptySpaceGroup.Size)) &&
                                          (ce.DistanceFromEntrance == previousCorridor.AvailableExits.Max(ae => ae.DistanceFromEntrance))
                                    select ce).RandomElement();
            // Horizontal is tried first. If no one-room horizontal corridor fits at the exit, a
            // vertical one is tried.
            Corridor winCorridor = m_MapTemplate.TryCreateCorridor(winExit, ScrollingType.Horizontal, 1, 1)
                                   ?? m_MapTemplate.TryCreateCorridor(winExit, ScrollingType.Vertical, 1, 1);
            
            // The win definitions offered match the scroll type the win corridor ended up with.
            winCorridor.RandomizeRooms(MapDatabase.RoomDefinitions.Where(rd => rd.ScrollType == winCorridor.ScrollType && rd.IsWinRoom));
            
            // Randomly place items around the main path
            for (int itemPathsLeft = RandomUtilities.Between(ITEM_PATHS_MIN, ITEM_PATHS_MAX); itemPathsLeft > 0; --itemPathsLeft)
            {
                // Collected so the mid-path item rolls below only touch this path's corridors.
                List<Corridor> itemPathCorridors = new List<Corridor>();
                // Rooms wanted on this item path, drawn per path between ITEM_PATH_LENGTH_MIN and
                // ITEM_PATH_LENGTH_MAX.
                int itemPathRoomsRemaining = RandomUtilities.Between(ITEM_PATH_LENGTH_MIN, ITEM_PATH_LENGTH_MAX);

                // Only consider critical path corridors that don't contain the win room
                Corridor startingPoint = m_MapTemplate.Corridors.Where((c) =>
                {
                    // A corridor qualifies only if one of its exits leads into an empty-space
                    // group big enough for the whole item path. The same test picks the exit
                    // below.
                    return (c.AvailableExits.Count > 0) && (c.Purpose == CorridorPurpose.CriticalPath) &&
                           (!c.Rooms.Any(r => r.Definition.IsWinRoom)) &&
                           (c.AvailableExits.Any(ce => ce.DestinationRoom.EmptySpaceGroup.Size >= itemPathRoomsRemaining));
                }).RandomElement();

                CorridorExit exit = startingPoint.AvailableExits.Where(ce => ce.DestinationRoom.EmptySpaceGroup.Size >= itemPathRoomsRemaining).RandomElement();

                // The corridor type has to offer vertical, horizontal and item rooms, because the
                // path zigzags between both scroll types and ends in an item room.
                CorridorType usedCorridorType = MapDatabase.CorridorTypes
                                                           .Where((ct) => ct.HasVerticalRooms && ct.HasHorizontalRooms && ct.HasItemRooms)
                                                           .RandomElement();

                // Starting at Vertical makes the first corridor most likely horizontal after the
                // 90 percent flip.
                scrollingType = ScrollingType.Vertical;

                while (itemPathRoomsRemaining > 0)
                {
                    // Switch scrolling types frequently to build a zigzag path
                    if (RandomUtilities.PercentChance(90.0))
                    {
                        if (scrollingType == ScrollingType.Horizontal)
                        {
                            scrollingType = ScrollingType.Vertical;
                        }
                        else
                        {
                            scrollingType = ScrollingType.Horizontal;
                        }
                    }

                    int corridorSize = CORRIDOR_SIZE_DISTRIBUTION.FromDistribution();

                    // The size limit is the remaining count times 1.5, truncated: 3 gives 4, 2
                    // gives 3, 1 gives 1.
                    Corridor corridor = m_MapTemplate.TryCreateCorridor(exit, scrollingType, corridorSize, (int)(itemPathRoomsRemaining * 1.5));
                    if (corridor != null)
                    {
                        corridor.Purpose = CorridorPurpose.ItemPath;
                        itemPathCorridors.Add(corridor);

                        // The next corridor in this path hangs off the new corridor, using the
                        // same tie rule as the critical path.
                        exit = corridor.AvailableExits.Where((CorridorExit ce) =>
                                                {
                                                    return ((ce.DestinationRoom.EmptySpaceGroup.Size == corridor.AvailableExits.Max(ae => ae.DestinationRoom.EmptySpaceGroup.Size)) && 
                                                    (ce.DistanceFromEntrance == corridor.AvailableExits.Max(ae => ae.DistanceFromEntrance)));
                                                }).RandomElement();

                        corridor.RandomizeRooms(usedCorridorType.RoomDefinitions.Where(rd => ((rd.ScrollType == scrollingType)
                                                                                     && !rd.IsItemRoom
                                                                                     && !rd.IsStartingRoom
                                                                                     && !rd.IsWinRoom)));

                        itemPathRoomsRemaining -= corridor.Rooms.Count;
                        // The loop only ends right after a successful corridor, so scrollingType
                        // and previousCorridor both describe the path's last corridor when it
                        // exits.
                        previousCorridor = corridor;
                    }
                }

                // Place a randomized item room in the last room of the item path
                RoomConfiguration itemRoomConfig = previousCorridor.GetFarthestRoomFromEntrance();
                // In the other 5 percent the path ends without its item room, though mid-path
                // rolls can still add one.
                if(RandomUtilities.PercentChance(95.0))
                {
                    // Matches the last corridor's scroll type so the item room fits the corridor
                    // it sits in.
                    itemRoomConfig.Definition = usedCorridorType.RoomDefinitions.Where(rd => rd.IsItemRoom && (rd.ScrollType == scrollingType)).RandomElement();
                }

                // Counts every room on this path, including the one just picked as the item room.
                int itemPathTotalRooms = itemPathCorridors.Sum(pc => pc.Rooms.Count);
                // Example: 4 rooms gives 5 / 3, about 1.67 percent per other room. With a single
                // room, the division by zero gives infinity, the clamp turns it into 100, and no
                // other room exists to roll anyway.
                float midPathItemChance = ITEM_MID_PATH_CHANCE / (itemPathTotalRooms - 1); // -1 for the room we just used
                midPathItemChance = MathHelper.Clamp(midPathItemChance, 0f, 100f);

                foreach (Corridor c in itemPathCorridors)
                {
                    foreach (RoomConfiguration midPathRoom in c.Rooms)
                    {
                        // The end room is skipped so its own 95 percent roll decides it alone.
                        if (midPathRoom != itemRoomConfig)
                        {
                            if (RandomUtilities.PercentChance(midPathItemChance))
                            {
                                // The room keeps its own corridor type and scroll type, and only
                                // its definition becomes an item room.
                                midPathRoom.Definition = midPathRoom.Definition.CorridorType.RoomDefinitions.Where(rd => rd.IsItemRoom && (rd.ScrollType == midPathRoom.Definition.ScrollType)).RandomElement();
                            }
                        }
                    }
                }
            }

            // Assign room object layers
            RoomConfiguration[,] rooms = m_MapTemplate.Rooms;
            // Every non-empty cell gets a random index into its definition's object layers.
            // CreateRoom reads this index later.
            for (int y = rooms.GetLowerBound(0); y <= rooms.GetUpperBound(0); ++y)
            {
                for (int x = rooms.GetLowerBound(1); x <= rooms.GetUpperBound(1); ++x)
                {
                    RoomConfiguration configuration = rooms[y, x];
                    if (!configuration.IsEmpty)
                    {
                        configuration.ObjectLayerIndex = RandomUtilities.Between(0, configuration.Definition.ObjectLayers.Count - 1);                        
                    }
                }
            }

            // Generate world from map template
            InstantiateTemplate(ref world);
        }

        /// <summary>
        /// Builds a debug world: a single five-room corridor whose definitions match
        /// DebugSettings.TestMapRoomSearch by room or corridor-type name. This lets chosen rooms be
        /// checked side by side.
        /// </summary>
        public static void CreateTestWorld(ref World world)
        {
            m_MapTemplate.Clear();
            // Matching is a substring test on both the room name and its corridor type's name.
            string searchName = DebugSettings.TestMapRoomSearch;

            MapDatabase.InitializePerWorldValues();
            
            // This spawn point only stands if no placed room is a starting room, since
            // InstantiateTemplate replaces it for one.
            world.PlayerStartPosition = World.TOP_LEFT + new Vector2(2304, 624);
            // Without a forced scroll type, the scroll type of a random matching definition
            // decides the corridor's direction.
            ScrollingType scrollType = DebugSettings.TestMapScrollType.HasValue ? DebugSettings.TestMapScrollType.Value :
                                       (from rd
                                        in MapDatabase.RoomDefinitions
                                        where rd.Name.Contains(searchName) || rd.CorridorType.Name.Contains(searchName)
                                        select rd.ScrollType).RandomElement();
            Corridor corridor = new Corridor();
            m_MapTemplate.Corridors.Add(corridor);
            // The vertical corridor fills column 1, rows 0 to 4. Caps go on the top and bottom
            // rooms, and each room may get a left or right door with 30 percent chance each.
            if (scrollType == ScrollingType.Vertical)
            {
                const int roomsInCorridor = 5;
                corridor.ScrollType = ScrollingType.Vertical;
                for (int roomIndex = 0; roomIndex < roomsInCorridor; ++roomIndex)
                {
                    RoomConfiguration conf = m_MapTemplate.Rooms[roomIndex, 1];
                    conf.IsEmpty = false;

                    if (roomIndex == 0)
                    {
                        conf.Boundaries |= RoomBoundaries.CapTop;
                    }
                    if (roomIndex == roomsInCorridor - 1)
                    {
                        conf.Boundaries |= RoomBoundaries.CapBottom;
                    }
                    if (RandomUtilities.PercentChance(30.0))
                    {
                        conf.Boundaries |= RoomBoundaries.DoorLeft;
                    }
                    if (RandomUtilities.PercentChance(30.0))
                    {
                        conf.Boundaries |= RoomBoundaries.DoorRight;
                    }
                    conf.Definition = (from rd in MapDatabase.RoomDefinitions where (rd.Name.Contains(searchName) || rd.CorridorType.Name.Contains(searchName)) && (rd.ScrollType == ScrollingType.Vertical) select rd).RandomElement();

                    // Rooms are added top to bottom in template order.
                    corridor.AddBelow(conf);
                }
            }
            else
            {
                const int roomsInCorridor = 5;
                corridor.ScrollType = ScrollingType.Horizontal;
                // The horizontal corridor fills row 0, columns 1 to 5. The end rooms get caps, and
                // each has a 50 percent chance of a door on its outer side.
                for (int roomIndex = 1; roomIndex <= roomsInCorridor; ++roomIndex)
                {
                    RoomConfiguration conf = m_MapTemplate.Rooms[0, roomIndex];
                    conf.IsEmpty = false;

                    if (roomIndex == 1)
                    {
                        conf.Boundaries |= RoomBoundaries.CapLeft;
                        if (RandomUtilities.PercentChance(50.0))
                        {
                            conf.Boundaries |= RoomBoundaries.DoorLeft;
                        }
                    }
                    if (roomIndex == roomsInCorridor)
                    {
                        conf.Boundaries |= RoomBoundaries.CapRight;
                        if (RandomUtilities.PercentChance(50.0))
                        {
                            conf.Boundaries |= RoomBoundaries.DoorRight;
                        }
                    }
                    conf.Definition = (from rd in MapDatabase.RoomDefinitions where (rd.Name.Contains(searchName) || rd.CorridorType.Name.Contains(searchName)) && (rd.ScrollType == ScrollingType.Horizontal) select rd).RandomElement();

                    // Rooms are added left to right.
                    corridor.AddRight(conf);
                }
            }

            // Assign room object layers
            RoomConfiguration[,] rooms = m_MapTemplate.Rooms;
            for (int y = rooms.GetLowerBound(0); y <= rooms.GetUpperBound(0); ++y)
            {
                for (int x = rooms.GetLowerBound(1); x <= rooms.GetUpperBound(1); ++x)
                {
                    RoomConfiguration configuration = rooms[y, x];
                    if (!configuration.IsEmpty)
                    {
                        configuration.ObjectLayerIndex = RandomUtilities.Between(0, configuration.Definition.ObjectLayers.Count - 1);
                    }
                }
            }

            // Builds rooms from the template just like CreateWorld does.
            InstantiateTemplate(ref world);
        }

        /// <summary>
        /// Delegates to the shared template, so it shows whichever layout was built most recently.
        /// </summary>
        public static void DebugMapPrint()
        {
            m_MapTemplate.DebugMapPrint();
        }

        /// <summary>
        /// Rebuilds one room in place from the current MapDatabase entry with the same name,
        /// keeping its grid position, boundaries, scroll type and visit state.
        /// </summary>
        public static void ReloadRoom(Room room)
        {
            World world = room.ParentWorld;
            room.Remove();
            room.ParentWorld = null;
            // Clears the grid slot. CreateRoom fills it again with the new room.
            world.Rooms[room.GridPosition.Y, room.GridPosition.X] = null;

            RoomConfiguration config = new RoomConfiguration();
            config.Boundaries = room.Boundaries;
            // CreateRoom reads the scroll type through the configuration's Corridor, so a bare
            // Corridor is made just to carry it.
            config.Corridor = new Corridor() { ScrollType = room.ScrollType };
            // Looked up by name so a definition changed in the database since the world was built
            // is used. The first match is taken, and ElementAt throws if none matches.
            config.Definition = MapDatabase.RoomDefinitions.Where(rd => rd.Name == room.Definition.Name).ElementAt(0);
            config.GridPosition = room.GridPosition;
            config.IsEmpty = false;
            // A fresh random layer is picked, so the rebuilt room's objects may differ from the
            // old room's.
            config.ObjectLayerIndex = RandomUtilities.Between(0, config.Definition.ObjectLayers.Count - 1);

            // Visited and Discovered are copied after creation, because CreateRoom builds a new
            // Room without them.
            Room newRoom = CreateRoom(config, world);
            
            newRoom.Visited = room.Visited;
            newRoom.Discovered = room.Discovered;
        }

        /// <summary>
        /// Places non-tile objects from one object layer. The objects are positioned in world space
        /// but, unlike tiles, are not stored in room.Tiles.
        /// </summary>
        private static void CreateObjectLayer(int[,] layerDefinition, Room room)
        {
            // A null layer places nothing.
            if (layerDefinition == null)
            {
                return;
            }

            for (int y = 0; y < Room.HEIGHT; ++y)
            {
                for (int x = 0; x < Room.WIDTH; ++x)
                {
                    int tileValue = layerDefinition[y, x];
                    Tile tile = room.Tiles[y, x];
                    // Zero and negative values mean empty. Cells already holding a StaticTile are
                    // skipped so objects don't spawn inside blocks. An empty cell holds null,
                    // which is not a StaticTile, so it is filled.
                    if (tileValue > 0 && !(tile is StaticTile))
                    {
                        I2dPositionable positionable = CreateObject(tileValue, room);
                        if (positionable != null)
                        {
                            // Cell (x, y) maps to x and y tiles of Tile.SIZE from the room's
                            // top-left corner.
                            Vector2 topLeft = new Vector2(x, y) * Tile.SIZE;
                            topLeft += room.TopLeft;

                            positionable.SetWorldRectangle(topLeft, Tile.SIZE);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes tiles from a layer into the given rectangle of room cells, replacing any tile
        /// already there. Layer arrays are indexed over the full room even when only an edge area
        /// is used.
        /// </summary>
        private static void CreateOrOverwriteTiles(int[,] layerDefinition, Room room, Rectangle? area)
        {
            if (layerDefinition == null)
            {
                return;
            }

            // A null area means the whole room.
            if (!area.HasValue)
            {
                area = new Rectangle(0, 0, Room.WIDTH, Room.HEIGHT);
            }

            int minX = area.Value.X;
            int minY = area.Value.Y;
            // The max bounds are exclusive, so an area at X 0 with Width 2 covers columns 0 and 1.
            int maxX = minX + area.Value.Width;
            int maxY = minY + area.Value.Height;

            for (int y = minY; y < maxY; ++y)
            {
                for (int x = minX; x < maxX; ++x)
                {
                    Tile oldTile = room.Tiles[y, x];
                    int tileValue = layerDefinition[y, x];

                    // Only positive values overwrite. A zero in a caps or doors layer leaves the
                    // earlier tile in place.
                    if (tileValue > 0)
                    {
                        if (oldTile != null)
                        { 
                            oldTile.Remove();
                        }

                        // The cast requires tile layers to hold only values that produce a Tile or
                        // null. A crate or item value here would throw.
                        Tile newTile = (Tile)CreateObject(tileValue, room);

                        // A null result still replaces the old tile, so a value with no case
                        // clears the cell.
                        room.Tiles[y, x] = newTile;

                        if (newTile != null)
                        {
                            Vector2 topLeft = new Vector2(x, y) * Tile.SIZE;
                            topLeft += room.TopLeft;

                            newTile.SetWorldRectangle(topLeft, Tile.SIZE);
                            // Each tile records its room and cell so it can find its neighbours
                            // and owner later.
                            newTile.ParentRoom = room;
                            newTile.GridPosition = new Point(x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the template in row-major order and creates a Room for each non-empty cell.
        /// </summary>
        private static void InstantiateTemplate(ref World world)
        {
            for (int y = 0; y < m_MapTemplate.Rooms.GetLength(0); ++y)
            {
                for (int x = 0; x < m_MapTemplate.Rooms.GetLength(1); ++x)
                {
                    RoomConfiguration configuration = m_MapTemplate.Rooms[y, x];
                    if (!configuration.IsEmpty)
                    {
                        Room room = CreateRoom(configuration, world);
                        // If more than one starting room existed, the last in row-major order
                        // would set the spawn point. CreateWorld places only one.
                        if (configuration.Definition.IsStartingRoom)
                        {
                            // Example: with Tile.SIZE 16, the player spawns 184 pixels right and
                            // 160 down from the room's top-left corner.
                            world.PlayerStartPosition = room.TopLeft + (PLAYER_START_TILE_OFFSET * Tile.SIZE);
                        }
                    }
                }
            }
        }
    }
}
