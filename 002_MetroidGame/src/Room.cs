/*
 * Holds a 24x15 grid of tiles placed in a World's room grid. Scroll direction and boundary flags
 * decide where walls, doors and corridor ends fall. Corridor checks combine neighbor lookups
 * through ParentWorld with those flags. IsSameCorridor walks the rooms between two rooms on the
 * same row or column and stops at any corridor end. Tile helpers convert between world pixels and
 * tile coordinates measured from TopLeft.
 */
using System;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class Room : GameObject
	{
		public ScrollingType ScrollType = ScrollingType.Horizontal;

		public const int WIDTH = 24;
		public const int HEIGHT = 15;
		public static readonly Vector2 PIXEL_SIZE = new Vector2(WIDTH * Tile.SIZE.X, HEIGHT * Tile.SIZE.Y);

		public Vector2 TopLeft = Vector2.Zero;
		/// <summary>
		/// Indexed [row, column], which is [y, x]; GetTile swaps a Point's fields to match.
		/// </summary>
		public Tile[,] Tiles = new Tile[HEIGHT, WIDTH];
		public RoomDefinition Definition;
		public World ParentWorld;
		public Point GridPosition = new Point();
		/// <summary>
		/// By default only the top and bottom are capped.
		/// </summary>
		public RoomBoundaries Boundaries = RoomBoundaries.CapTop | RoomBoundaries.CapBottom;
		public Vector4 LightColor;
		public Vector4? TileTint;
		public bool HasItems;
		public bool Discovered;
		public bool Visited;
		public int ObjectLayerIndex;

		private Sprite m_DebugHighlight;
		public Sprite DebugHighlight
		{
			get
			{
				// TopLeft is a plain field, so each read of the debug highlight first moves it to
				// the current TopLeft.
				m_DebugHighlight.C.Position = TopLeft;
				return m_DebugHighlight;
			}
			set { m_DebugHighlight = value; }
		}

		/// <summary>
		/// HEIGHT / 2 is 7, so the top area covers rows 0-6 and the bottom area rows 8-14, leaving
		/// row 7 in neither. The left and right areas split 12 columns each.
		/// </summary>
		public static readonly Rectangle CAP_TOP_AREA = new Rectangle(0, 0, WIDTH, HEIGHT / 2);
		public static readonly Rectangle CAP_BOTTOM_AREA = new Rectangle(0, HEIGHT / 2 + 1, WIDTH, HEIGHT / 2);
		public static readonly Rectangle CAP_LEFT_AREA = new Rectangle(0, 0, WIDTH / 2, HEIGHT);
		public static readonly Rectangle CAP_RIGHT_AREA = new Rectangle(WIDTH / 2, 0, WIDTH / 2, HEIGHT);

		public Vector2 CenterPixel { get { return TopLeft + PIXEL_SIZE / 2f; } }

		/// <summary>
		/// A vertically scrolling room always has side walls and a horizontally scrolling room
		/// always has top and bottom walls, whatever the flags say.
		/// </summary>
		public bool HasLeftWall { get { return (ScrollType == ScrollingType.Vertical || (Boundaries & RoomBoundaries.CapLeft) == RoomBoundaries.CapLeft); } }
		public bool HasLeftDoor { get { return (Boundaries & RoomBoundaries.DoorLeft) == RoomBoundaries.DoorLeft; } }

		public bool HasRightWall { get { return (ScrollType == ScrollingType.Vertical || (Boundaries & RoomBoundaries.CapRight) == RoomBoundaries.CapRight); } }
		public bool HasRightDoor { get { return (Boundaries & RoomBoundaries.DoorRight) == RoomBoundaries.DoorRight; } }

		public bool HasTopWall { get { return (ScrollType == ScrollingType.Horizontal || (Boundaries & RoomBoundaries.CapTop) == RoomBoundaries.CapTop); } }
		public bool HasBottomWall { get { return (ScrollType == ScrollingType.Horizontal || (Boundaries & RoomBoundaries.CapBottom) == RoomBoundaries.CapBottom); } }

		public Room(GameObject parent)
			: base("Room", parent)
		{
			DebugHighlight = new Sprite("DebugHighlight", this);
			DebugHighlight.C.Alpha = 0.25f;
			DebugHighlight.C.CoordinateSystem = CoordinateSystem2d.WorldPixel;
			DebugHighlight.C.Position = TopLeft;
			DebugHighlight.C.Size = PIXEL_SIZE;
			DebugHighlight.C.Texture = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GameFrameworkContent/Textures/1PixelWhite");
			DebugHighlight.C.UseCameraPositioning = true;
			DebugHighlight.C.Visible = false;
		}

		public bool IsCorridorEndLeft()
		{
			var otherRoom = GetRoomLeft();
			// Left and right ends depend on door flags, while top and bottom ends depend on cap
			// flags. A missing neighbor also counts as an end.
			return
				otherRoom == null ||
				ScrollType == ScrollingType.Vertical ||
				(Boundaries & RoomBoundaries.DoorLeft) == RoomBoundaries.DoorLeft ||
				otherRoom.ScrollType == ScrollingType.Vertical;
		}
		public bool IsCorridorEndRight()
		{
			var otherRoom = GetRoomRight();
			return
				otherRoom == null ||
				ScrollType == ScrollingType.Vertical ||
				(Boundaries & RoomBoundaries.DoorRight) == RoomBoundaries.DoorRight ||
				otherRoom.ScrollType == ScrollingType.Vertical;
		}
		public bool IsCorridorEndTop()
		{
			var otherRoom = GetRoomAbove();
			return
				otherRoom == null ||
				ScrollType == ScrollingType.Horizontal ||
				otherRoom.ScrollType == ScrollingType.Horizontal ||
				(Boundaries & RoomBoundaries.CapTop) != 0;
		}
		public bool IsCorridorEndBottom()
		{
			var otherRoom = GetRoomBelow();
			return
				otherRoom == null ||
				ScrollType == ScrollingType.Horizontal ||
				otherRoom.ScrollType == ScrollingType.Horizontal ||
				(Boundaries & RoomBoundaries.CapBottom) != 0;
		}

		public bool IsSameCorridor(Room otherRoom)
		{
			if (otherRoom == null)
				return false;

			// Rooms that share neither a column nor a row, such as diagonal ones, are never in the
			// same corridor.
			if (GridPosition.X != otherRoom.GridPosition.X &&
				GridPosition.Y != otherRoom.GridPosition.Y)
					return false;
			if (this == otherRoom)
				return true;

			if (GridPosition.X == otherRoom.GridPosition.X)
			{
				var minY = Math.Min(GridPosition.Y, otherRoom.GridPosition.Y);
				var maxY = Math.Max(GridPosition.Y, otherRoom.GridPosition.Y);
				var x = GridPosition.X;
				// The range runs from the lower room up to but not including the higher one. For
				// rooms at y 2 and 5, the rooms at y 2, 3 and 4 are tested for a bottom end, and
				// the bottom of room 5 does not matter.
				for (int y = minY; y < maxY; y++)
				{
					if (ParentWorld.Rooms[y, x].IsCorridorEndBottom())
						return false;
				}
				return true;
			}
			else
			{
				var minX = Math.Min(GridPosition.X, otherRoom.GridPosition.X);
				var maxX = Math.Max(GridPosition.X, otherRoom.GridPosition.X);
				var y = GridPosition.Y;
				for (int x = minX; x < maxX; x++)
				{
					if (ParentWorld.Rooms[y, x].IsCorridorEndRight())
						return false;
				}
				return true;
			}
		}

		public IDoor GetDoorLeft()
		{
			// Doors sit in row 6 (HEIGHT / 2 - 1), in column 0 for the left door and column 23 for
			// the right.
			return Tiles[Room.HEIGHT / 2 - 1, 0] as IDoor;
		}

		public IDoor GetDoorRight()
		{
			return Tiles[Room.HEIGHT / 2 - 1, Room.WIDTH - 1] as IDoor;
		}

		public Room GetNeighborRoom(int xOffset, int yOffset)
		{
			var otherRoomX = GridPosition.X + xOffset;
			var otherRoomY = GridPosition.Y + yOffset;
			// Off-grid offsets return null, which the corridor-end checks treat as an end.
			if (otherRoomY < 0 || otherRoomX < 0 ||
				otherRoomY >= World.SIZE.Y || otherRoomX >= World.SIZE.X)
				return null;
			return ParentWorld.Rooms[otherRoomY, otherRoomX];
		}
		public Room GetRoomAbove() { return GetNeighborRoom(0, -1); }
		public Room GetRoomBelow() { return GetNeighborRoom(0, 1); }
		public Room GetRoomLeft() { return GetNeighborRoom(-1, 0); }
		public Room GetRoomRight() { return GetNeighborRoom(1, 0); }

		public Tile GetTile(Point position)
		{
			// GetLength(1) is the width of 24 and GetLength(0) the height of 15. Out-of-range
			// points return null instead of throwing.
			if (position.X < 0 || position.X >= Tiles.GetLength(1) ||
				position.Y < 0 || position.Y >= Tiles.GetLength(0))
				return null;
			return Tiles[position.Y, position.X];
		}

		public Vector2 GetTilePosition(int x, int y)
		{
			return Tile.SIZE * new Vector2(x, y) + TopLeft;
		}

		public Point GetTileGridPositionFromPixel(Vector2 worldPosition)
		{
			var val = worldPosition - TopLeft;
			// Adding 0.001 of a tile pulls positions sitting just under a tile edge into that
			// tile. For example, 1.9995 tiles floors to 2. Positions left of or above TopLeft
			// floor to negative indices, which GetTile rejects.
			int x = (int)Math.Floor((val.X / Tile.SIZE.X) + 0.001f);
			int y = (int)Math.Floor((val.Y / Tile.SIZE.Y) + 0.001f);
			return new Point(x, y);
		}
	}
}
