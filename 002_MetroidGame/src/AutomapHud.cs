/*
 * Draws the HUD minimap: a half-transparent frame around a viewport sprite that shows a moving
 * window of the automap render target. The constructor builds a grid of AutomapCell objects once,
 * one per room plus a one-cell border on every side. Each update recenters that window on the
 * gameplay camera and marks the room under the player as discovered and visited. Camera must be
 * assigned before the first update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class AutomapHud : GameObject
	{
		// ========== MEMBER FIELD DECLARATIONS ==========
		public GameplayCamera? Camera;
		Sprite? m_Frame;
		Sprite? m_Viewport;
		GameObject? m_CellsRoot;
		SpriteSheet? m_SpriteSheet;
		World? m_World;
		Player? m_Player;

		/// <summary>
		/// The two extra cells per axis form the border ring, so room (rx, ry) sits at index [ry +
		/// 1, rx + 1].
		/// </summary>
		AutomapCell[,] m_RoomCells = new AutomapCell[World.SIZE.X + 2, World.SIZE.Y + 2];

		// ========== CONSTRUCTORS ==========
		public AutomapHud( GameObject parent ) : base( "AutomapHud", parent )
		{
			m_Viewport = new Sprite( "Viewport", this );
			m_Viewport.C.Alpha = 0.5f;
			m_Viewport.C.GroupId = 0;
			m_Viewport.C.Position = new Vector2( 0.92187F, 0.10714F );
			m_Viewport.C.Size = new Vector2( 0.09375F, 0.16071F );
			m_Viewport.C.Texture = RenderTargets.Automap;
			// Each update replaces the position of this starting rectangle and keeps only its 144
			// by 144 width and height.
			m_Viewport.C.SourceRectangle = new Rectangle( 324, 324, 144, 144 );

			m_SpriteSheet = Content.Load<SpriteSheet>( "Content/SpriteSheets/UiElements" );
			m_Frame = new Sprite( "Frame", this );
			m_Frame.C.Alpha = 0.5F;
			m_Frame.C.GroupId = 0;
			m_Frame.C.Position = new Vector2( 0.92188F, 0.10714F );
			m_Frame.C.Size = new Vector2( 0.10026F, 0.17188F );
			m_Frame.C.Texture = m_SpriteSheet.Texture;
			m_Frame.C.SourceRectangle = m_SpriteSheet.SourceRectangle( "AutomapFrame" );

			m_CellsRoot = new GameObject("CellsRoot", this);
			for (int y = 0; y < m_RoomCells.GetLength(0); ++y)
			{
				for (int x = 0; x < m_RoomCells.GetLength(1); ++x)
				{
					var cell = new AutomapCell( m_CellsRoot );
					cell.GridPosition = new Point( x, y );
					m_RoomCells[y, x] = cell;
				}
			}

			m_World = this.GameState().World;
			m_Player = this.GameState().Player;
			Add( new UpdateableComponent( OnUpdate ) );
		}

		// ========== COMPONENT-DRIVEN FUNCTIONS ==========
		void OnUpdate( GameTime gameTime )
		{
			//Update the position of the viewport
			Vector2 gridPosViewportCenter = (Camera!.CameraComponent!.Center - World.TOP_LEFT) / Room.PIXEL_SIZE;
			// Converts the fractional room-grid position to automap pixels, and the added cell
			// skips the border ring. A camera centered at room position (2.5, 1.0) gives a center
			// at (3.5, 2.0) cell sizes.
			Vector2 ptViewportCenter = gridPosViewportCenter * AutomapCell.SIZE + AutomapCell.SIZE;
			// Stepping back three cells from the center gives the window's top-left corner.
			Vector2 ptViewportTopLeft = ptViewportCenter - AutomapCell.SIZE * 3;
			m_Viewport!.C.SourceRectangle = new Rectangle( (int)ptViewportTopLeft.X, (int)ptViewportTopLeft.Y, m_Viewport.C.SourceRectangle!.Value.Width, m_Viewport.C.SourceRectangle.Value.Height );

			//Update exploration progress
			var room = m_World!.GetRoomFromPixel( m_Player!.Entity!.Position );
			// The room is null when the player is outside every room, and exploration state is
			// then left unchanged.
			if (room != null)
			{
				room.Discovered = true;
				room.Visited = true;
			}
		}

		// ========== PRIVATE FUNCTIONS ==========
		AutomapCell? GetCellForRoom(Room? room)
		{
			if (room == null) return null;
			return m_RoomCells![room.GridPosition.Y + 1, room.GridPosition.X + 1];
		}
	}
}
