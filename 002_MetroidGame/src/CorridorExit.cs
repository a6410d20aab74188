/*
 * Describes one exit of a corridor: the room it leaves from and the side its door is on. From
 * these it derives the neighbor room beyond the door and how far the exit sits from the corridor
 * entrance. It can also open or seal that doorway on both rooms.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class CorridorExit
	{
		// ========== PUBLIC NON-EVENT FIELDS ==========
		public RoomBoundaries DoorSide;
		public RoomConfiguration ExitRoom;

		// ========= PUBLIC READ-ONLY PROPERTIES =========
		public RoomConfiguration DestinationRoom
		{
			get
			{
				// Any side other than DoorLeft is treated as the right side.
				if (DoorSide.HasFlag( RoomBoundaries.DoorLeft )) return ExitRoom.GetNeighbor( -1, 0 );
				return ExitRoom.GetNeighbor( 1, 0 );
			}
		}

		public int DistanceFromEntrance
		{
			get
			{
				int thisIndex = ExitRoom.Corridor.Rooms.IndexOf( ExitRoom );
				int endIndex = ExitRoom.Corridor.Rooms.IndexOf( ExitRoom.Corridor.EntranceRoom );
				// Counts the steps between the exit and the entrance in the corridor's room list,
				// whichever comes first. For example, indices 5 and 2 give 3.
				return Math.Abs( thisIndex - endIndex );
			}
		}

		// ========== PUBLIC FUNCTIONS ==========
		public void AddDoors()
		{
			if (DoorSide.HasFlag( RoomBoundaries.DoorLeft ))
			{
				ExitRoom.Boundaries |= RoomBoundaries.DoorLeft;
				DestinationRoom.Boundaries |= RoomBoundaries.DoorRight;
			}
			else
			{
				ExitRoom.Boundaries |= RoomBoundaries.DoorRight;
				DestinationRoom.Boundaries |= RoomBoundaries.DoorLeft;
			}
		}

		public void RemoveDoors()
		{
			if (DoorSide.HasFlag( RoomBoundaries.DoorLeft ))
			{
				ExitRoom.Boundaries &= ~RoomBoundaries.DoorLeft;
				// Only the exit room gets a cap on the sealed side, and the destination room just
				// loses its matching door.
				ExitRoom.Boundaries |= RoomBoundaries.CapLeft;
				DestinationRoom.Boundaries &= ~RoomBoundaries.DoorRight;
			}
			else
			{
				ExitRoom.Boundaries &= ~RoomBoundaries.DoorRight;
				ExitRoom.Boundaries |= RoomBoundaries.CapRight;
				DestinationRoom.Boundaries &= ~RoomBoundaries.DoorLeft;
			}
		}
	}
}
