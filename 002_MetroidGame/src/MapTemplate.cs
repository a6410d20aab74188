/*
 * Lays out a map on a fixed grid of room cells by growing horizontal and vertical corridors one at
 * a time. Each growth step marks cells as taken. It then recomputes the connected regions of empty
 * cells with a flood fill and checks that a large enough empty region stays beside the corridor,
 * undoing the step when it does not. After a corridor is added, the exit lists of every corridor
 * are rebuilt, so the next corridor can start from an available exit. UpdateEmptySpace must run
 * after any change in occupancy before HasEnoughSpace is used, because the checks read the group
 * stored on each cell.
 */
using System;
using System.Collections.Generic;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class MapTemplate
    {
        /// <summary>
        /// Indexed as [row, column], that is [Y, X]. The constructor fills every cell, so entries
        /// are never null.
        /// </summary>
        public RoomConfiguration[,] Rooms = new RoomConfiguration[World.SIZE.Y, World.SIZE.X];
        public List<Corridor> Corridors = new List<Corridor>();
        public List<EmptySpaceGroup> EmptySpaceGroups = new List<EmptySpaceGroup>();

        public MapTemplate()
        {
            for (int i = 0; i < Rooms.GetLength(0); ++i)
            {
                for (int j = 0; j < Rooms.GetLength(1); ++j)
                {
                    // Point takes (column, row), so cell [i, j] reports X = j and Y = i.
                    Rooms[i, j] = new RoomConfiguration()
                    {
                        MapTemplate = this,
                        GridPosition = new Point(j, i)
                    };
                }
            }
        }

        /// <summary>
        /// Resets each cell in place, keeping the cells and their grid positions, and drops all
        /// corridors.
        /// </summary>
        public void Clear()
        {
            foreach (var room in Rooms)
            {
                room.Clear();
            }
            
            Corridors.Clear();
        }

        /// <summary>
        /// Writes a text line for each row from door and cap flags to the console.
        /// </summary>
        public void DebugMapPrint()
        {
            for (var i = 0; i < Rooms.GetLength(0); ++i)
            {
                string str = "";

                for (var j = 0; j < Rooms.GetLength(1); ++j)
                {
                    var room = Rooms[i, j];
                    bool hasLeftDoor = room.Boundaries.HasFlag(RoomBoundaries.DoorLeft);
                    bool hasRightDoor = room.Boundaries.HasFlag(RoomBoundaries.DoorRight);
                    bool hasTopCap = room.Boundaries.HasFlag(RoomBoundaries.CapTop);
                    bool hasBottomCap = room.Boundaries.HasFlag(RoomBoundaries.CapBottom);

                    // Checks run in order and the first match picks the character. Empty cells
                    // give a space and cells with a side door give an arrow or bar. After that
                    // come the starting room, then a glyph chosen by scroll type.
                    if (room.IsEmpty)
                    {
                        str += " ";
                        continue;
                    }
                    
                    if (hasLeftDoor || hasRightDoor)
                    {
                        if (hasLeftDoor && hasRightDoor) str += "▬";
                        else if (hasLeftDoor) str += "◂";
                        else if (hasRightDoor) str += "▸";
                        continue;
                    }

                    // Reads Definition, so any non-empty cell that reaches here must have one set.
                    if (room.Definition.IsStartingRoom)
                    {
                        str += "*";
                        continue;
                    }

                    if (room.Definition.ScrollType == ScrollingType.Vertical)
                    {
                        if (hasLeftDoor && hasRightDoor)
                        {
                            if (hasTopCap && hasBottomCap) str += "─";
                            else if (hasTopCap) str += "┬";
                            else if (hasBottomCap) str += "┴";
                            else str += "┼";
                        }
                        else if (hasLeftDoor)
                        {
                            if (hasTopCap && hasBottomCap) str += "─";
                            else if (hasTopCap) str += "┐";
                            else if (hasBottomCap) str += "┘";
                            else str += "┤";
                        }
                        else if (hasRightDoor)
                        {
                            if (hasTopCap && hasBottomCap) str += "─";
                            else if (hasTopCap) str += "┌";
                            else if (hasBottomCap) str += "└";
                            else str += "├";
                        }
                        else
                        {
                            str += "│";
                        }

                        continue;
                    }

                    // Other scroll types append nothing for the cell.
                    if (room.Definition.ScrollType == ScrollingType.Horizontal) str += "═";
                }
                Console.WriteLine(str);
            }
        }

        /// <summary>
        /// True only when the cell is on the grid, empty, and in an empty region of at least
        /// spaceNeeded cells. For example, a free cell in a 4-cell pocket passes for 4 and fails
        /// for 5.
        /// </summary>
        public Boolean HasEnoughSpace(Point gridPosition, Int32 spaceNeeded)
        {
            if (!World.IsInBounds(gridPosition))
            {
                return false;
            }

            RoomConfiguration room = Rooms[gridPosition.Y, gridPosition.X];

            if (!room.IsEmpty)
            {
                return false;
            }

            // EmptySpaceGroup is set only by UpdateEmptySpace, so this needs that to have run
            // since the cell last became empty.
            return room.EmptySpaceGroup.Size >= spaceNeeded;
        }

        /// <summary>
        /// Looks one column each way on the same row, never above or below.
        /// </summary>
        public Boolean LeftOrRightHasEnoughSpace(Point gridPosition, Int32 spaceNeeded)
        {
            return HasEnoughSpace(new Point(gridPosition.X - 1, gridPosition.Y), spaceNeeded) ||
                   HasEnoughSpace(new Point(gridPosition.X + 1, gridPosition.Y), spaceNeeded);
        }

        /// <summary>
        /// Grows one corridor of up to roomCount rooms and returns it. It starts from the
        /// destination room of fromExit, or from the centre cell when fromExit is null. It returns
        /// null when a horizontal start fails the space check. spaceToMaintain is the smallest
        /// empty region that must stay reachable beside the corridor.
        /// </summary>
        public Corridor TryCreateCorridor(CorridorExit fromExit, ScrollingType scrollType, Int32 roomCount, Int32 spaceToMaintain)
        {
            RoomConfiguration startRoom;

            if (fromExit == null)
            {
                // Integer division picks the centre; a grid 9 wide starts in column 4.
                startRoom = Rooms[World.SIZE.Y / 2, World.SIZE.X / 2];
            }
            else
            {
                startRoom = fromExit.DestinationRoom;
                // Doors are added before growth. The horizontal branch reads the start room's
                // DoorLeft flag and removes the doors again if the start fails.
                fromExit.AddDoors();
            }

            Corridor corridor = new Corridor()
            {
                EntranceRoom = startRoom,
                ScrollType = scrollType
            };

            if (scrollType == ScrollingType.Horizontal)
            {
                // The start is marked taken and regions are recomputed first, so the check below
                // sees it as occupied.
                startRoom.IsEmpty = false;
                UpdateEmptySpace();
                Point p = startRoom.GridPosition;
                // The side kept free is the one away from a left door: with DoorLeft it checks the
                // cell to the right, otherwise the cell to the left.
                if (startRoom.Boundaries.HasFlag(RoomBoundaries.DoorLeft)) p.X++;
                else p.X--;

                if (!HasEnoughSpace(p, spaceToMaintain))
                {
                    // Undo: Clear resets the start cell fully, and regions are recomputed so later
                    // checks match the grid.
                    startRoom.Clear();
                    if (fromExit != null)
                    {
                        fromExit.RemoveDoors();
                    }
                    UpdateEmptySpace();
                    return null;
                }

                // The start counts as the first of roomCount rooms.
                corridor.Add(startRoom);
                corridor.EntranceRoom = startRoom;
                roomCount--;

                // left and right track the two ends of the row; each pass extends one end by one
                // cell.
                Int32 left = startRoom.GridPosition.X;
                Int32 right = startRoom.GridPosition.X;
                Int32 y = startRoom.GridPosition.Y;

                for (; roomCount > 0; roomCount--)
                {
                    // A side is usable when its next cell is on the grid and empty.
                    Boolean validLeft = World.IsInBounds(left - 1, y) && Rooms[y, left - 1].IsEmpty;
                    Boolean validRight = World.IsInBounds(right + 1, y) && Rooms[y, right + 1].IsEmpty;

                    Boolean goLeft;
                    // When both sides are open the side is picked at random on every pass. When
                    // both are blocked this throws instead of returning a shorter corridor.
                    if (validLeft && validRight) goLeft = RandomUtilities.RandomBoolean();
                    else if (validLeft) goLeft = true;
                    else if (validRight) goLeft = false;
                    else throw new Exception("Horizontal section ran into a wall.");

                    p.Y = y;

                    if (goLeft)
                    {
                        // The cell is taken on trial so the region check below counts it.
                        Rooms[y, left - 1].IsEmpty = false;
                        p.X = left - 2;//next empty space will need to be 2 to the left if this space is taken
                    }
                    else
                    {
                        Rooms[y, right + 1].IsEmpty = false;
                        p.X = right + 2;//next empty space will need to be 2 to the right if this space is taken
                    }

                    UpdateEmptySpace();

                    // Example: with left = 5 going left, column 4 is taken and column 3 must still
                    // be empty in a region of at least spaceToMaintain cells. If not, column 4 is
                    // freed and growth stops with the rooms added so far.
                    if (!HasEnoughSpace(p, spaceToMaintain))
                    {
                        if (goLeft)
                        {
                            Rooms[y, left - 1].IsEmpty = true;
                        }
                        else
                        {
                            Rooms[y, right + 1].IsEmpty = true;
                        }
                        UpdateEmptySpace();
                        roomCount = 0;//no more room, exit
                        break;
                    }

                    // The end index moves and the room joins only after the check passes. AddLeft
                    // and AddRight keep Rooms ordered left to right.
                    if (goLeft)
                    {
                        left--;
                        var newRoom = Rooms[y, left];
                        corridor.AddLeft(newRoom);
                    }
                    else
                    {
                        right++;
                        var newRoom = Rooms[y, right];
                        corridor.AddRight(newRoom);
                    }
                }

                // Caps mark the two ends; a one-room corridor gets both on the same room.
                if (corridor.Rooms.Count > 0)
                {
                    Int32 maxIndex = corridor.Rooms.Count - 1;
                    corridor.Rooms[0].Boundaries |= RoomBoundaries.CapLeft;
                    corridor.Rooms[maxIndex].Boundaries |= RoomBoundaries.CapRight;
                }
            }
            else if (scrollType == ScrollingType.Vertical)
            {
                // Unlike the horizontal branch, the start is joined without any space check.
                startRoom.IsEmpty = false;
                corridor.Add(startRoom);
                corridor.EntranceRoom = startRoom;
                roomCount--;

                UpdateEmptySpace();
                // Records whether any corridor room has a side neighbour in a large enough empty
                // region. The loop keeps growing past roomCount until one does.
                Boolean connectionToOuterSection = false;
                if (LeftOrRightHasEnoughSpace(startRoom.GridPosition, spaceToMaintain))
                {
                    connectionToOuterSection = true;
                }
                
                Int32 x = startRoom.GridPosition.X;
                Int32 top = startRoom.GridPosition.Y;
                Int32 bottom = startRoom.GridPosition.Y;
                Boolean? goTopFirst = null;

                // Ends when roomCount is used up and a connection exists, or when both ends are
                // blocked. roomCount can go below zero while a connection is still being sought.
                for (; roomCount > 0 || !connectionToOuterSection; roomCount--)
                {
                    Boolean validTop = World.IsInBounds(x, top - 1) && Rooms[top - 1, x].IsEmpty;
                    Boolean validBottom = World.IsInBounds(x, bottom + 1) && Rooms[bottom + 1, x].IsEmpty;

                    Boolean goUp;
                    if (validTop && validBottom)
                    {
                        // The direction is drawn once and reused whenever both ends are open, so
                        // growth keeps to one end rather than picking afresh each pass.
                        if (!goTopFirst.HasValue)
                        {
                            goTopFirst = RandomUtilities.RandomBoolean();
                        }

                        goUp = goTopFirst.Value;
                    }
                    else if (validTop) goUp = true;
                    else if (validBottom) goUp = false;
                    else
                    {
                        roomCount = 0;//no more room, exit
                        break;
                    }

                    RoomConfiguration newRoom;

                    // No undo here: each new cell is kept and taken before regions are recomputed.
                    if (goUp)
                    {
                        top--;
                        newRoom = Rooms[top, x];
                        newRoom.IsEmpty = false;
                        corridor.AddAbove(newRoom);
                    }
                    else
                    {
                        bottom++;
                        newRoom = Rooms[bottom, x];
                        newRoom.IsEmpty = false;
                        corridor.AddBelow(newRoom);
                    }

                    UpdateEmptySpace();
                    
                    // Tested after recomputing, so the new cell's own occupancy is counted.
                    if (LeftOrRightHasEnoughSpace(newRoom.GridPosition, spaceToMaintain))
                    {
                        connectionToOuterSection = true;
                    }
                }

                // AddAbove and AddBelow keep Rooms ordered top to bottom, so index 0 is the top
                // room.
                corridor.TopOrLeftRoom.Boundaries |= RoomBoundaries.CapTop;
                corridor.BottomOrRightRoom.Boundaries |= RoomBoundaries.CapBottom;
            }

            // Exits of all corridors are rebuilt, since the new cells may fill destinations that
            // were available exits of other corridors.
            Corridors.Add(corridor);
            UpdateExits();
            return corridor;
            
        }

        /// <summary>
        /// Labels each 4-connected region of empty cells with a new EmptySpaceGroup whose Size
        /// counts its cells; taken cells end with null. Every cell is reset first so groups from
        /// earlier layouts cannot stop the fill.
        /// </summary>
        public void UpdateEmptySpace()
        {
            //clear old data
            for (var y = 0; y < Rooms.GetLength(0); ++y)
            {
                for (var x = 0; x < Rooms.GetLength(1); ++x)
                {
                    Rooms[y, x].EmptySpaceGroup = null;
                }
            }
            EmptySpaceGroups.Clear();

            for (var y = 0; y < Rooms.GetLength(0); ++y)
            {
                for (var x = 0; x < Rooms.GetLength(1); ++x)
                {
                    RoomConfiguration room = Rooms[y, x];

                    // Cells already reached by an earlier fill in this pass are skipped, so each
                    // region gets one group.
                    if (!room.IsEmpty || room.EmptySpaceGroup != null)
                    {
                        continue;
                    }

                    EmptySpaceGroup group = new EmptySpaceGroup();
                    EmptySpaceGroups.Add(group);
                    AssignSpace(x, y, group);
                }
            }
        }

        /// <summary>
        /// Horizontal corridors get exits only at their ends: a left door on the leftmost room and
        /// a right door on the rightmost. Vertical corridors get a left and a right exit on every
        /// room.
        /// </summary>
        public void UpdateExits()
        {
            foreach  (var corridor in Corridors)
            {
                corridor.AvailableExits.Clear();
                corridor.InUseExits.Clear();

                if (corridor.ScrollType == ScrollingType.Horizontal)
                {
                    AddLeftAndRightExits(corridor.TopOrLeftRoom, corridor.BottomOrRightRoom);
                }
                else
                {
                    foreach (var room in corridor.Rooms)
                    {
                        AddLeftAndRightExits(room, room);
                    }
                }
            }
        }

        /// <summary>
        /// Recursive flood fill. It stops off the grid, at taken cells, or at cells already in this
        /// group, so each cell adds to Size once. Recursion depth can reach the region's cell
        /// count.
        /// </summary>
        private void AssignSpace(Int32 gridX, Int32 gridY, EmptySpaceGroup group)
        {
            // Short circuit.
            if (!World.IsInBounds(gridX, gridY))
            {
                return;
            }

            RoomConfiguration room = Rooms[gridY, gridX];

            if (!room.IsEmpty || room.EmptySpaceGroup == group)
            {
                return;
            }

            Rooms[gridY, gridX].EmptySpaceGroup = group;
            group.Size++;

            AssignSpace(gridX + 1, gridY, group);
            AssignSpace(gridX - 1, gridY, group);
            AssignSpace(gridX, gridY + 1, group);
            AssignSpace(gridX, gridY - 1, group);
        }

        /// <summary>
        /// An exit is available only when its destination exists and is empty; off-grid or taken
        /// destinations make it in use. Both exits go to leftRoom's corridor, which UpdateExits
        /// always passes as the same corridor for both rooms.
        /// </summary>
        private void AddLeftAndRightExits(RoomConfiguration leftRoom, RoomConfiguration rightRoom)
        {
            CorridorExit leftExit = new CorridorExit()
            {
                ExitRoom = leftRoom,
                DoorSide = RoomBoundaries.DoorLeft
            };

            if (leftExit.DestinationRoom != null && leftExit.DestinationRoom.IsEmpty)
            {
                leftRoom.Corridor.AvailableExits.Add(leftExit);
            }
            else
            {
                leftRoom.Corridor.InUseExits.Add(leftExit);
            }

            CorridorExit rightExit = new CorridorExit()
            {
                ExitRoom = rightRoom,
                DoorSide = RoomBoundaries.DoorRight
            };

            if (rightExit.DestinationRoom != null && rightExit.DestinationRoom.IsEmpty)
            {
                leftRoom.Corridor.AvailableExits.Add(rightExit);
            }
            else
            {
                leftRoom.Corridor.InUseExits.Add(rightExit);
            }
        }
    }
}
