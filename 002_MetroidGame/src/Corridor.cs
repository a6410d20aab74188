/*
 * Holds one corridor as an ordered strip of grid rooms, kept from top or left to bottom or right,
 * and links each added room back to it. The exit lists are rebuilt by MapTemplate.UpdateExits. The
 * farthest-room lookup reads those lists, and room randomizing gives every room a definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class Corridor
    {
        public RoomConfiguration EntranceRoom;
        public List<RoomConfiguration> Rooms = new List<RoomConfiguration>();
        public CorridorPurpose Purpose;
        public ScrollingType ScrollType;
        public List<CorridorExit> InUseExits = new List<CorridorExit>();
        public List<CorridorExit> AvailableExits = new List<CorridorExit>();

        public RoomConfiguration TopOrLeftRoom
        {
            get
            {
                // Indexing an empty list throws, so both end properties need at least one room.
                return Rooms[0];
            }
        }

        public RoomConfiguration BottomOrRightRoom
        {
            get
            {
                return Rooms[Rooms.Count - 1];
            }
        }

        public void Add(RoomConfiguration room)
        {
            Rooms.Add(room);
            room.Corridor = this;
        }

        public void AddLeft(RoomConfiguration room)
        {
            Rooms.Insert(0, room);
            room.Corridor = this;
        }

        public void AddRight(RoomConfiguration room)
        {
            // Inserting at Count appends, so this matches Add.
            Rooms.Insert(Rooms.Count, room);
            room.Corridor = this;
        }

        public void AddAbove(RoomConfiguration room)
        {
            AddLeft(room);
        }

        public void AddBelow(RoomConfiguration room)
        {
            AddRight(room);
        }

        public RoomConfiguration GetFarthestRoomFromEntrance()
        {
            var allExits = AvailableExits.Concat(InUseExits);
            // Picks among the exits tied for the greatest distance, whether available or in use.
            // With no exits at all, Max throws.
            return allExits.Where(e => e.DistanceFromEntrance == allExits.Max(ex => ex.DistanceFromEntrance)).RandomElement().ExitRoom;
        }

        public void RandomizeRooms(IEnumerable<RoomDefinition> roomSet)
        {
            var setArray = roomSet.ToArray();

            foreach (var room in Rooms)
            {
                // Each room gets its own pick from the set, so rooms in one corridor can differ.
                room.Definition = setArray.FromList();
            }
        }
    }
}
