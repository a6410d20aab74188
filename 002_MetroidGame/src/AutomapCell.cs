/*
 * Draws one square of the automap as four stacked sprites from the UI sprite sheet: background,
 * left wall or door, top wall and item dot. Setting GridPosition finds the room for this cell and
 * the rooms to its left and above it, then moves all four sprites into place. OnUpdate runs every
 * frame and picks each sprite's visibility and source rectangle from those rooms' Visited,
 * Discovered, wall, door and item flags and from IsHighlighted. A cell draws only its own left and
 * top edges. When this room is undiscovered, the shared edge is taken from the neighbour instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class AutomapCell : GameObject
	{
		#region Constructors

		/// <summary>
		/// The game state's World is read here, so it must exist before any cell is built. Until
		/// GridPosition is set, all three room references are null and OnUpdate hides every sprite.
		/// </summary>
		public AutomapCell(GameObject parent) : 
				base("AutomapCell", parent)
		{
			m_GridPosition = new Point();
			
			m_SpriteSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");
			
			m_World = this.GameState().World;

			// background!
			m_Background = new SpriteComponent();
			m_Background.CoordinateSystem = CoordinateSystem2d.WorldPixel;
			m_Background.GroupId = (int)DrawGroup.Automap;
			m_Background.Position = new Vector2(0f, 0f);
			// Each sprite is 24 + 3*2 = 30 pixels per axis. Because it is placed 3 pixels up and
			// left of the cell corner, neighbouring cells overlap by 6 pixels.
			m_Background.Size = AutomapCell.SIZE + AutomapCell.MARGIN * 2;
			m_Background.Texture = m_SpriteSheet.Texture;
			m_Background.SourceRectangle = m_SpriteSheet.SourceRectangle(UNEXPLORED_BG);
			// All four sprites start hidden and only become visible once OnUpdate has room data.
			m_Background.Visible = false;
			this.Add(m_Background);

			// left wall!
			m_LeftWall = new SpriteComponent();
			m_LeftWall.CoordinateSystem = CoordinateSystem2d.WorldPixel;
			m_LeftWall.GroupId = (int)DrawGroup.Automap;
			m_LeftWall.Position = new Vector2(0f, 0f);
			m_LeftWall.Size = m_Background.Size;
			m_LeftWall.Texture = m_SpriteSheet.Texture;
			m_LeftWall.SourceRectangle = m_SpriteSheet.SourceRectangle(LEFT_WALL);
			m_LeftWall.Visible = false;
			this.Add(m_LeftWall);

			// top wall!
			m_TopWall = new SpriteComponent();
			m_TopWall.CoordinateSystem = CoordinateSystem2d.WorldPixel;
			m_TopWall.GroupId = (int)DrawGroup.Automap;
			m_TopWall.Position = new Vector2(0f, 0f);
			m_TopWall.Size = m_Background.Size;
			m_TopWall.Texture = m_SpriteSheet.Texture;
			m_TopWall.SourceRectangle = m_SpriteSheet.SourceRectangle(TOP_WALL);
			m_TopWall.Visible = false;
			this.Add(m_TopWall);

			// Item dot!
			m_Item = new SpriteComponent();
			m_Item.CoordinateSystem = CoordinateSystem2d.WorldPixel;
			m_Item.GroupId = (int)DrawGroup.Automap;
			m_Item.Position = new Vector2(0f, 0f);
			m_Item.Size = m_Background.Size;
			m_Item.Texture = m_SpriteSheet.Texture;
			m_Item.SourceRectangle = m_SpriteSheet.SourceRectangle(ITEM_DOT);
			m_Item.Visible = false;
			this.Add(m_Item);

			this.Add(new UpdateableComponent(OnUpdate));
		}

		#endregion

		#region Methods

		public void OnUpdate(GameTime gameTime)
		{
			// The background depends on Visited, but the walls and item dot below depend on
			// Discovered. A room revealed but not yet entered therefore shows its outline with no
			// background.
			if (m_Room == null || !m_Room.Visited)
			{
				m_Background.Visible = false;
			}
			else if (this.IsHighlighted)
			{
				m_Background.Visible = true;
				m_Background.SourceRectangle = m_SpriteSheet.SourceRectangle(ACTIVE_BG);
			}
			else
			{
				m_Background.Visible = true;
				m_Background.SourceRectangle = m_SpriteSheet.SourceRectangle(EXPLORED_BG);
			}

			// fixing walls.

			var thisRoom = m_Room;
			var leftRoom = m_LeftRoom;
			var topRoom = m_TopRoom;
			// Undiscovered rooms are treated as absent, so none of their walls, doors or items can
			// show.
			if (thisRoom != null && !thisRoom.Discovered)
				thisRoom = null;

			if (leftRoom != null && !leftRoom.Discovered)
				leftRoom = null;

			if (topRoom != null && !topRoom.Discovered)
				topRoom = null;

			// left walls
			if (thisRoom == null && leftRoom == null)
			{
				m_LeftWall.Visible = false;
			}
			// not visited
			else if (thisRoom == null)
			{
				// door on the right? -- draw door
				if (leftRoom.HasRightDoor)
				{
					// This room is unknown but the left one is discovered, so the shared edge
					// comes from the left room's right side. A door takes precedence over a wall.
					m_LeftWall.Visible = true;
					m_LeftWall.SourceRectangle = m_SpriteSheet.SourceRectangle(LEFT_DOOR);
				}
				// wall? draw normal wall
				else if (leftRoom.HasRightWall)
				{
					m_LeftWall.Visible = true;
					m_LeftWall.SourceRectangle = m_SpriteSheet.SourceRectangle(LEFT_WALL);
				}
				// nothing to draw.
				else
				{
					m_LeftWall.Visible = false;
				}
			}
			// on the left is a door
			else if (thisRoom.HasLeftDoor)
			{
				// Once this room is known, only its own left door and wall flags decide the edge.
				// The left room is not consulted.
				m_LeftWall.Visible = true;
				m_LeftWall.SourceRectangle = m_SpriteSheet.SourceRectangle(LEFT_DOOR);
			}
			else if (thisRoom.HasLeftWall)
			{
				m_LeftWall.Visible = true;
				m_LeftWall.SourceRectangle = m_SpriteSheet.SourceRectangle(LEFT_WALL);
			}
			else
			{
				m_LeftWall.Visible = false;
			}

			// up wall.
			if (thisRoom == null && topRoom == null)
			{
				m_TopWall.Visible = false;
			}
			// not visited
			else if (thisRoom == null)
			{
				// The top edge has no door sprite, so only the upper room's bottom wall is checked
				// here.
				if (topRoom.HasBottomWall)
				{
					m_TopWall.Visible = true;
					m_TopWall.SourceRectangle = m_SpriteSheet.SourceRectangle(TOP_WALL);
				}
				// nothing to draw.
				else
				{
					m_TopWall.Visible = false;
				}
			}
			// on the top is a wall
			else if (thisRoom.HasTopWall)
			{
				m_TopWall.Visible = true;
				m_TopWall.SourceRectangle = m_SpriteSheet.SourceRectangle(TOP_WALL);
			}
			else
			{
				m_TopWall.Visible = false;
			}

			if (thisRoom == null)
			{
				// The item dot follows Discovered, not Visited, so items in a revealed but
				// unentered room still show.
				m_Item.Visible = false;
			}
			else
			{
				if (thisRoom.HasItems)
				{
					m_Item.Visible = true;
					m_Item.SourceRectangle = m_SpriteSheet.SourceRectangle(ITEM_DOT);
				}
				else
				{
					m_Item.Visible = false;
				}
			}
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Pixel pitch between cell origins; positions are GridPosition times this size.
		/// </summary>
		public static readonly Vector2 SIZE = new Vector2(24f, 24f);
		private static readonly Vector2 MARGIN = new Vector2(3f, 3f);

		public Point GridPosition
		{
			get
			{
				return m_GridPosition;
			}
			set
			{
				m_GridPosition = value;

				// why minus 1? so can use negative grid to look up things that don't exist.
				m_Room = m_World.GetRoomFromGrid(new Point(value.X - 1, value.Y - 1));
				// Example: GridPosition (1, 3) looks up this room at (0, 2), the left room at (-1,
				// 2) and the top room at (0, 1). The out-of-range (-1, 2) returns null from
				// GetRoomFromGrid.
				m_LeftRoom = m_World.GetRoomFromGrid(new Point(value.X - 2, value.Y - 1));
				m_TopRoom = m_World.GetRoomFromGrid(new Point(value.X - 1, value.Y - 2));

				Vector2 p = new Vector2();
				// Example: X = 2 gives 2 * 24 - 3 = 45. The margin pulls the sprite back so its
				// 30-pixel frame is centred on the cell.
				p.X = m_GridPosition.X * AutomapCell.SIZE.X - AutomapCell.MARGIN.X;
				p.Y = m_GridPosition.Y * AutomapCell.SIZE.Y - AutomapCell.MARGIN.Y;
				m_Background.Position = p;
				m_LeftWall.Position = p;
				m_TopWall.Position = p;
				m_Item.Position = p;
			}
		}

		/// <summary>
		/// Read in OnUpdate; it swaps in the active background, but only while the room is visited.
		/// </summary>
		public bool IsHighlighted;

		#endregion

		#region Private Members

		private Point m_GridPosition;

		private SpriteSheet m_SpriteSheet;

		private SpriteComponent m_Background;

		private SpriteComponent m_LeftWall;
		private SpriteComponent m_TopWall;

		private SpriteComponent m_Item;

		private World m_World;

		private Room m_Room;
		private Room m_LeftRoom;
		private Room m_TopRoom;

		private const string ITEM_DOT = "Automap_Item";
		private const string EXPLORED_BG = "Automap_ExploredBg";
		private const string UNEXPLORED_BG = "Automap_UnexploredBg";
		private const string ACTIVE_BG = "Automap_ActiveBg";

		private const string LEFT_WALL = "Automap_LeftWall";
		private const string LEFT_DOOR = "Automap_LeftDoor";
		private const string TOP_WALL = "Automap_TopWall";

		#endregion
	}
}
