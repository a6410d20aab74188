/*
 * Models a door tile that blocks while closed and lets things through while open, paired with the
 * door tile next to it on the other side. A pistol bullet touching the main collision box opens
 * it. Opening or closing one side also sets the partner's IsOpen, so both halves animate together,
 * but only the side that changed plays a sound. Each update the door looks for its partner until
 * it finds one. Once it has been open longer than the hold time, it closes unless the player
 * overlaps either half's main box.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class Door1 : Tile, IDoor, ITilesetPreparable
	{
		/// <summary>
		/// Seconds an open door waits before trying to close. The test is strictly greater-than, so
		/// at a step of 1/60 s the close is tried on the first frame after the timer passes 2.
		/// </summary>
		private const float HOLD_OPEN_TIME = 2f;
		
		private DoorSide m_Side;
		private bool m_IsOpen;

		public Entity2dComponent MainEntity;
		public Entity2dComponent RoofEntity;

		/// <summary>
		/// The side of the Room this door is on
		/// </summary>
		public DoorSide Side { get { return m_Side; } }

		public bool IsOpen
		{
			get
			{
				return m_IsOpen;
			}
			set
			{
				// Only a real change restarts animations and collision, so assigning the current
				// value does nothing and the opening animation is not replayed.
				if (m_IsOpen != value)
				{
					m_IsOpen = value;

					if (m_IsOpen)
					{
						m_Sprite.CurrentAnimation = m_Sprite.Animations["Opening"];
						// The transition animation plays once, then the queued resting animation
						// follows.
						m_Sprite.CurrentAnimation.QueuedAnimation = m_Sprite.Animations["Open"];
						m_Sprite.CurrentAnimation.Play();

						MainEntity.DefaultResponse = Collision2dResponse.PassThrough;
						// A partner opened through this setter also restarts its own hold-open
						// count from zero.
						m_OpenTimer = 0f;
					}
					else
					{
						m_Sprite.CurrentAnimation = m_Sprite.Animations["Closing"];
						m_Sprite.CurrentAnimation.QueuedAnimation = m_Sprite.Animations["Closed"];
						m_Sprite.CurrentAnimation.Play();

						MainEntity.DefaultResponse = Collision2dResponse.BlockOther;
					}
				}
			}
		}
		public IDoor OtherSide { get; set; }


		private LitSpriteComponent m_Sprite;

		private float m_OpenTimer;

		public Door1(GameObject parent, DoorSide side)
			: base(parent)
		{
			AddComponent(new UpdateableComponent(OnUpdate));
			m_Side = side;

			// The source rectangle picks one 96x192 column of the sheet: x 0 for a left-side door
			// and x 96 otherwise.
			m_Sprite = Nearest<SpriteBankComponent>().TakeLit("Door1");
			m_Sprite.TopLeft = Vector2.Zero;
			m_Sprite.GroupId = (int)DrawGroup.Background;
			m_Sprite.CurrentAnimation = m_Sprite.Animations["Closed"];
			m_Sprite.CurrentAnimation.Play();
			if (m_Side == DoorSide.Left)
				m_Sprite.SourceRectangle = new Rectangle(0 * 96, 0, 96, 192);
			else
				m_Sprite.SourceRectangle = new Rectangle(1 * 96, 0, 96, 192);

			AddComponent(m_Sprite);

			MainEntity = new Entity2dComponent();
			MainEntity.IsStatic = true;
			MainEntity.Shape = new BoxShape2d(Vector2.Zero, Tile.SIZE);
			MainEntity.DefaultResponse = Collision2dResponse.BlockOther;
			MainEntity.OnAfterCollision = MainEntity_AfterCollision;

			AddComponent(MainEntity);

			RoofEntity = new Entity2dComponent();
			RoofEntity.IsStatic = true;
			// The roof box is a full tile wide but 30% of a tile tall, and it keeps blocking
			// whether the door is open or closed.
			RoofEntity.Shape = new BoxShape2d(Vector2.Zero, Tile.SIZE * new Vector2(1f, 0.3f));
			RoofEntity.DefaultResponse = Collision2dResponse.BlockOther;

			AddComponent(RoofEntity);
		}

		#region Non-specific Methods

		public bool IsObstructed()
		{
			// Both halves are tested, so the pair stays open while the player stands in either
			// doorway. It is only reached from OnUpdate after a partner has been found.
			return MainEntity.Shape.IsColliding(m_GameState.Player.Entity.Shape) ||
				(OtherSide as Door1).MainEntity.Shape.IsColliding(m_GameState.Player.Entity.Shape);
		}

		public void Open()
		{
			if (!IsOpen)
			{
				IsOpen = true;
				Nearest<SoundBankComponent>().Play("DoorOpen");
			}
			// The partner is synced even when this side was already open, so a pair that disagrees
			// is brought back in step.
			if (OtherSide != null && !OtherSide.IsOpen)
			{
				OtherSide.IsOpen = true;
			}
		}

		public void Close()
		{
			if (IsOpen)
			{
				IsOpen = false;
				Nearest<SoundBankComponent>().Play("DoorClose");
			}
			if (OtherSide != null && OtherSide.IsOpen)
			{
				OtherSide.IsOpen = false;
			}
		}

		public void ToggleOpenClosed()
		{
			if (IsOpen)
				Close();
			else
				Open();
		}

		public void DoTilesetPreparation()
		{
			m_Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
			m_Sprite.UseCameraPositioning = false;
			// Collision and updates are switched off, and the sprite is drawn without the camera,
			// so the door renders only as a still image for tileset generation.
			MainEntity.IsEnabled = false;
			RoofEntity.IsEnabled = false;
			Find<UpdateableComponent>().IsActive = false;
		}

		#endregion

		#region Event Handlers

		private void OnUpdate(GameTime gameTime)
		{
			LocateOtherSide();
			// A door with no partner never closes by itself, though bullets can still open it.
			if (OtherSide == null)
				return;

			if (IsOpen)
			{
				// While the door is obstructed, the timer stays above the limit and the check
				// repeats every frame until the player leaves.
				if (m_OpenTimer > HOLD_OPEN_TIME)
				{
					if (!IsObstructed())
						Close();
				}
				else
					m_OpenTimer += gameTime.Dt();
			}
		}

		private void MainEntity_AfterCollision(AfterCollision2dEventArgs e)
		{
			if (e.OtherEntity.Owner is PistolBullet)
			{
				Open();
			}
		}
		private void LocateOtherSide()
		{
			// The search stops once a partner is set, and it is skipped while the room has no
			// parent.
			if (OtherSide != null || ParentRoom.Parent == null)
				return;

			Tile neighbor = null;
			// A left-side door asks for the neighbor at x offset +1 and any other side asks for
			// -1. A neighbor that is not an IDoor leaves OtherSide null, so the search runs again
			// next frame.
			if (Side == DoorSide.Left)
				neighbor = GetNeighbor(1, 0);
			else
				neighbor = GetNeighbor(-1, 0);
			if (neighbor == null || !(neighbor is IDoor))
				return;

			OtherSide = neighbor as IDoor;
		}

		#endregion

		#region FrameworkComponent Methods

		public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
		{
			m_Sprite.GetWorldRectangle(out topLeft, out size);
		}

		public override void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
		{
			if (!topLeft.HasValue)
				return;

			// If width is 48, assume it is being set for cross-fading (doesn't really selct a full door size of 2 tiles wide)
			if (size != null && size.Value.X == 48f)
			{
				// Only the sprite is moved here; both collision boxes keep their positions.
				m_Sprite.SetWorldRectangle(topLeft, size);
				return;
			}
			
			// The roof box moves to the new top-left and keeps its size.
			RoofEntity.Box.SetShapeFromPixelRectangle(topLeft.Value, RoofEntity.Box.Size);

			Vector2 fullDoorSize = new Vector2(96f, 192f);
			Vector2 entityDoorSize = new Vector2(80f, 192f);
			// For a left door at (480, 96), the sprite goes to (448, 96) at 96x192 and the main
			// box to (464, 96) at 80x192. A right door puts both at (480, 96).
			if (m_Side == DoorSide.Left)
			{
				m_Sprite.SetWorldRectangle(topLeft + new Vector2(-32f, 0f), fullDoorSize);
				MainEntity.Box.SetShapeFromPixelRectangle(topLeft.Value + new Vector2(-16f, 0), entityDoorSize);
			}
			else
			{
				m_Sprite.SetWorldRectangle(topLeft, fullDoorSize);
				MainEntity.Box.SetShapeFromPixelRectangle(topLeft.Value, entityDoorSize);
			}
		}

		public override bool UseCameraPositioning
		{
			get { return true; }
		}

		#endregion
	}
}
