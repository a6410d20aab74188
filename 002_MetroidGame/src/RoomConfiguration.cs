/*
 * Holds one cell of the map grid: whether it is taken, its empty region, its room definition, its
 * owning corridor, its door and cap flags, and a link back to the grid for neighbour lookups.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class RoomConfiguration
    {
        public bool IsEmpty;
        public EmptySpaceGroup EmptySpaceGroup;
        public RoomDefinition Definition;
        public Corridor Corridor;
        public RoomBoundaries Boundaries;
        public Int32 ObjectLayerIndex;
        public Point GridPosition; //location in 2d room configuration grid
        public Vector4? Tint;
        public MapTemplate MapTemplate;

        /// <summary>
        /// Resets every field except GridPosition and MapTemplate, so the cell keeps its place in
        /// the grid.
        /// </summary>
        public void Clear()
        {
            IsEmpty = true;
            EmptySpaceGroup = null;
            Definition = null;
            Corridor = null;
            Boundaries = RoomBoundaries.None;
            ObjectLayerIndex = 0;
            Tint = null;
        }

        /// <summary>
        /// Returns the cell offset by (dx, dy), or null off the grid. For example, cell (0, 3) with
        /// dx = -1 gives null. Rooms is indexed as [Y, X].
        /// </summary>
        public RoomConfiguration GetNeighbor(Int32 dx, Int32 dy)
        {
            Point p = GridPosition;
            p.X += dx;
            p.Y += dy;

            if (!World.IsInBounds(p))
            {
                return null;
            }

            return MapTemplate.Rooms[p.Y, p.X];
        }
    }
}
