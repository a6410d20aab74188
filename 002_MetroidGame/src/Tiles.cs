/*
 * Defines the base for every tile in a room grid, plus the solid block tile. Tile holds its grid
 * cell and owning room, finds neighbors that may lie in adjacent rooms of the world, caches the
 * nearest game state on first use and makes random pale tints. StaticTile pairs a lit sprite from
 * the block sprite sheets with a static collision box. Given no texture name, it becomes an
 * invisible, non-colliding placeholder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public abstract class Tile : GameObject, I2dPositionable
	{
		// ========== CONSTANT DEFINITIONS ==========
		public static readonly Vector2 SIZE = new Vector2( 64, 64 );

		// ========== PUBLIC READ-ONLY FIELDS ==========
		public Room? ParentRoom;

		GameStateComponent? m_CachedGameState;
		/// <summary>
		/// Looks up the nearest GameStateComponent on first access and reuses it after that; a null
		/// result is searched for again next time.
		/// </summary>
		protected GameStateComponent? m_GameState { get { return m_CachedGameState ?? (m_CachedGameState = Nearest<GameStateComponent>()); } }

		// ========== PUBLIC NON-EVENT FIELDS ==========
		public Point GridPosition = new Point( 0, 0 );

		// ========== CONSTRUCTORS ==========
		public Tile( GameObject? parent ) : base( parent: parent ) { }

		// ========== PUBLIC FUNCTIONS ==========
		public Tile? GetNeighbor( int relativeX, int relativeY )
		{
			if (ParentRoom == null) return null;
			relativeX += GridPosition.X;
			relativeY += GridPosition.Y;
			// Offsets may cross room edges, so the position is split into a room step and a cell
			// within that room. C# division and remainder round toward zero, so negative cells are
			// corrected below. From cell x 0, an offset of -1 gives newX -1 and dx 0, which become
			// newX WIDTH - 1 and dx -1: the last column of the room to the left.
			int dx = relativeX / Room.WIDTH;
			int newX = relativeX % Room.WIDTH;
			int dy = relativeY / Room.HEIGHT;
			int newY = relativeY % Room.HEIGHT;
			if (newX < 0)
			{
				newX += Room.WIDTH;
				dx--;
			}
			if (newY < 0)
			{
				newY += Room.HEIGHT;
				dy--;
			}
			int roomGridX = ParentRoom.GridPosition.X + dx;
			int roomGridY = ParentRoom.GridPosition.Y + dy;
			// Returns null for neighbors beyond the world grid or in an empty room slot.
			if (roomGridX < 0 || roomGridX >= World.SIZE.X || roomGridY < 0 || roomGridY >= World.SIZE.Y) return null;
			var room = ParentRoom.ParentWorld!.Rooms[roomGridY, roomGridX];
			if (room == null) return null;
			return room.Tiles![newY, newX];
		}

		public abstract void GetWorldRectangle( out Vector2 topLeft, out Vector2 size );

		public abstract void SetWorldRectangle( Vector2? topLeft = null, Vector2? size = null );

		public static Vector4 GetRandomTint()
		{
			// Any hue, saturation at most 0.5 and value at least 0.7, so tints come out light and
			// washed out rather than deep.
			float h = RandomUtilities.Between( 0, 1 );
			float s = RandomUtilities.Between( 0f, 0.5f );
			float v = RandomUtilities.Between( 0.7f, 1 );
			return ColorUtilities.HsvToRgb( h, s, v );
		}

		// ========== PUBLIC READ-ONLY PROPERTIES ==========
		public abstract bool UseCameraPositioning { get; }
	}

	public class StaticTile : Tile, ITilesetPreparable
	{
		// ========== MEMBER FIELD DECLARATIONS ==========
		LitSpriteComponent? m_Sprite;
		Entity2dComponent? m_Entity;

		// ========== PUBLIC PROPERTIES ==========
		public Vector4 Tint
		{
			get
			{
				return m_Sprite!.Tint;
			}
			set
			{
				m_Sprite!.Tint = value;
			}
		}

		// ========== CONSTRUCTORS ==========
		public StaticTile( GameObject parent, string? blockTextureName ) : base( parent )
		{
			Name = "StaticTile";
			var spriteSheet = Content.Load<SpriteSheet>( "Content/SpriteSheets/Blocks" );
			var spriteSheetNrm = Content.Load<SpriteSheet>( "Content/SpriteSheets/Blocks_NRM" );
			var spriteSheetSpec = Content.Load<SpriteSheet>( "Content/SpriteSheets/Blocks_SPEC" );
			m_Sprite = new LitSpriteComponent();
			m_Sprite.UseCameraPositioning = true;
			m_Sprite.Size = Tile.SIZE;
			m_Sprite.TopLeft = Vector2.Zero;
			// With no texture name the sprite is hidden, and further down the collision entity is
			// disabled. This leaves a tile that fills a cell but neither draws nor collides.
			if (string.IsNullOrEmpty( blockTextureName ))
			{
				m_Sprite.Visible = false;
			}
			else
			{
				m_Sprite.ColorTexture = spriteSheet.Texture;
				m_Sprite.NormalTexture = spriteSheetNrm!.Texture;
				m_Sprite.SpecularTexture = spriteSheetSpec!.Texture;
				m_Sprite.SourceRectangle = spriteSheet.SourceRectangle( blockTextureName );
			}
			AddComponent( m_Sprite );

			m_Entity = new Entity2dComponent();
			m_Entity.IsStatic = true;
			m_Entity.Shape = new BoxShape2d( Vector2.Zero, Tile.SIZE );
			// Static, with BlockOther as the default response, so by default the other entity in a
			// collision is the one blocked.
			m_Entity.DefaultResponse = Collision2dResponse.BlockOther;
			AddComponent( m_Entity );
			if (string.IsNullOrEmpty( blockTextureName ))
			{
				m_Entity.IsEnabled = false;
			}
		}

		public StaticTile( GameObject parent ) : this( parent, null ) { }

		// ========== PUBLIC FUNCTIONS ==========
		public override void GetWorldRectangle( out Vector2 topLeft, out Vector2 size )
		{
			m_Sprite!.GetWorldRectangle( out topLeft, out size );
		}

		public override void SetWorldRectangle( Vector2? topLeft = null, Vector2? size = null )
		{
			m_Sprite!.SetWorldRectangle( topLeft, size );
			if (topLeft == null) return;
			// The collision box follows only when a top-left is given, and it defaults to one tile
			// in size.
			if (size == null) size = Tile.SIZE;
			m_Entity!.Box.SetShapeFromPixelRectangle( topLeft.Value, size.Value );
		}

		public override bool UseCameraPositioning
		{
			get
			{
				return true;
			}
		}

		public void DoTilesetPreparation()
		{
			// Turns off collision and draws into the tileset-generation group without camera
			// offset.
			m_Entity!.IsEnabled = false;
			m_Sprite!.GroupId = (int)DrawGroup.TilesetGeneration;
			m_Sprite.UseCameraPositioning = false;
		}
	}
}
