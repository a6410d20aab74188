/*
 * Checks that a Tiled map parses into a RoomDefinition's name, flags, scroll type and layer grids,
 * and that the shipped maps give the world generator what it needs once MapDatabase has loaded
 * them. The second test first sets the working directory to the test output folder, so loading
 * resolves paths against that folder.
 */
using System;
using System.IO;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class RoomDefinitionTests
    {
        [Fact]
        public void ParsesFlagsScrollTypeAndLayersFromATiledMap()
        {
            var room = new RoomDefinition();
            // The map is read from the Data folder under the test assembly's base directory, so
            // the test does not depend on the current working directory.
            room.Parse(Path.Combine(AppContext.BaseDirectory, "Data", "FlaggedRoom.tmx"));

            Assert.Equal("FlaggedRoom", room.Name);
            Assert.Equal(ScrollingType.Vertical, room.ScrollType);
            Assert.True(room.IsItemRoom);
            Assert.False(room.IsWinRoom);
            Assert.False(room.IsStartingRoom);
            // [row, column]; Tiled's flip bits are dropped (2147483659 is 11 flipped horizontally).
            Assert.Equal(new[,] { { 2, 0, 3 }, { 0, 11, 7 } }, room.MainLayer);
            Assert.Equal(1, room.CapsLayer[1, 2]);
            Assert.Equal(22, room.DoorsLayer[0, 0]);
            // Each object layer is its own grid. Two layers are expected, and they are indexed
            // from 0.
            Assert.Equal(2, room.ObjectLayers.Count);
            Assert.Equal(61, room.ObjectLayers[0][0, 1]);
            Assert.Equal(111, room.ObjectLayers[1][1, 0]);
        }

        [Fact]
        public void TheShippedMapsMeetTheGeneratorsNeeds()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            MapDatabase.LoadOrReload();

            // The generator needs three things: a corridor type with starting rooms that also has
            // a non-starting room, a horizontally scrolling win room, and a corridor type that
            // offers horizontal, vertical and item rooms.
            Assert.Contains(MapDatabase.CorridorTypes, ct => ct.HasStartingRooms && ct.RoomDefinitions.Exists(rd => !rd.IsStartingRoom));
            Assert.Contains(MapDatabase.RoomDefinitions, rd => rd.IsWinRoom && rd.ScrollType == ScrollingType.Horizontal);
            Assert.Contains(MapDatabase.CorridorTypes, ct => ct.HasHorizontalRooms && ct.HasVerticalRooms && ct.HasItemRooms);
            // A folder path may end in a separator.
            Assert.Equal("Win", new CorridorType(Path.Combine("Content", "Maps", "Win") + "/").Name);
            foreach (CorridorType corridorType in MapDatabase.CorridorTypes)
                Assert.True(corridorType.LightColor.HasValue, corridorType.Name + " has no light");
            foreach (RoomDefinition room in MapDatabase.RoomDefinitions)
            {
                // Every shipped room must match the fixed room size exactly, rows first and then
                // columns, and must have at least one object layer.
                Assert.Equal(Room.HEIGHT, room.MainLayer.GetLength(0));
                Assert.Equal(Room.WIDTH, room.MainLayer.GetLength(1));
                Assert.NotEmpty(room.ObjectLayers);
            }
        }
    }
}
