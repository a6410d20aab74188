/*
 * Holds the 32 by 32 grid of rooms, indexed [y, x], and converts between world pixels and grid
 * cells. The grid is centred so that the top-left of cell (16, 16) sits at the world origin. The
 * constructor starts the lava flicker and lava sound coroutines on the next frame. Both keep
 * writing to static values on LavaTile01. PeriodicLavaDamage takes health through the game state,
 * reduced by LavaProtection.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class World : GameObject
	{
		#region Constructors

		public World(GameObject parent) : 
				base("World", parent)
		{
			c_LavaFlickerUpdate.StartOnNextFrame();
			c_LavaSoundUpdate.StartOnNextFrame();
		}

		#endregion

		#region Methods

		public static bool IsInBounds(int x, int y)
		{
			return IsInBounds(new Point(x, y));
		}
		public static bool IsInBounds(Point gridPosition)
		{
			if (gridPosition.X < 0 || gridPosition.Y < 0 ||
					gridPosition.X >= World.SIZE.X ||
					gridPosition.Y >= World.SIZE.Y)
			{
				return false;
			}

			return true;
		}

		public Room GetRoomFromGrid(Point gridPosition)
		{
			if (!IsInBounds(gridPosition))
				return null;

			// The array is row-major, so Y selects the row.
			return Rooms[gridPosition.Y, gridPosition.X];
		}

		public Point GetRoomGridPositionFromPixel(Vector2 worldPixel)
		{
			// The int casts truncate toward zero. Points up to one room width left of or above
			// TOP_LEFT therefore map to 0 rather than -1, while points farther out go negative and
			// miss the bounds check.
			var ofs = new Vector2(0.0001f, 0.0001f);
			Vector2 a = worldPixel + ofs - World.TOP_LEFT;
			a /= Room.PIXEL_SIZE;
			int x = (int)(a.X);
			int y = (int)(a.Y);

			return new Point(x, y);
		}

		public Room GetRoomFromPixel(Vector2 worldPixel)
		{
			Point p = GetRoomGridPositionFromPixel(worldPixel);

			return GetRoomFromGrid(p);
		}

		public void RevealMap()
		{
			// Only Discovered is set, not Visited, so the automap shows outlines and items but no
			// backgrounds for rooms not yet entered.
			for (int y = 0; y < Rooms.GetLength(0); y++)
			{
				for (int x = 0; x < Rooms.GetLength(1); x++)
				{
					if (Rooms[y, x] != null)
						Rooms[y, x].Discovered = true;
				}
			}
		}

		private Command LavaFlickerUpdate(int step)
		{
			switch (step)
			{
				case 0:

					// Every 1/30 s the lava flicker gets a new random intensity between 1.26 and
					// 1.54.
					LavaTile01.FlickerIntensity = RandomUtilities.Between(1.26f, 1.54f);
					return Command.WaitSeconds(1f / 30f);

				default:
					return Command.Loop();
			}
		}

		private Command LavaSoundUpdate(int step)
		{
			switch (step)
			{
				case 0:

					// While the player overlaps lava, the volume rises by 1/3 per 1/60 s tick and
					// reaches full in 3 ticks. Otherwise it falls by 1/42 per tick, so it drops
					// from full to silent in 42 ticks, about 0.7 s.
					if (LavaTile01.PlayerOverlapCount > 0)
					{
						LavaTile01.BoilSoundVolume += 1f / 3f;
					}
					else
					{
						LavaTile01.BoilSoundVolume -= 1f / (60f * 0.7f);
					}
					LavaTile01.BoilSoundVolume = MathHelper.Clamp(LavaTile01.BoilSoundVolume, 0f, 1f);
					this.SoundBank.Play("LavaScorchLoop");
					this.SoundBank.SetVolume("LavaScorchLoop", LavaTile01.BoilSoundVolume);
					return Command.WaitSeconds(1f / 60f);

				default:
					return Command.Loop();
			}
		}

		private Command PeriodicLavaDamage(int step)
		{
			switch (step)
			{
				case 0:
					return Command.WaitFrames(1);

				case 1:

					int damage = 10;
					// Example: a LavaProtection of 0.25 gives (int)2.5 = 2, so the damage is 10 -
					// 2 = 8. A protection of 1 or more gives 0 or less.
					damage = damage - (int)(damage * this.GameState().LavaProtection);

					this.GameState().RemoveHealth(damage);
					return Command.WaitSeconds(0.4f);

				default:
					return Command.Loop();
			}
		}

		#endregion

		#region Static Members

		public static readonly Point SIZE = new Point(32, 32);

		/// <summary>
		/// The offset is half the grid in room pixels, so the grid is centred on the world origin.
		/// </summary>
		public static readonly Vector2 TOP_LEFT = Vector2.Zero - new Vector2(World.SIZE.X / 2 * Room.PIXEL_SIZE.X,
				World.SIZE.Y / 2 * Room.PIXEL_SIZE.Y);

		#endregion

		#region Public Members

		public Room[,] Rooms = new Room[World.SIZE.Y, World.SIZE.X];

		public Vector2 PlayerStartPosition = Vector2.Zero;

		private Coroutine c_LavaFlickerUpdate;
		private Coroutine c_LavaSoundUpdate;

		/// <summary>
		/// Unlike the other two coroutines, this field is public.
		/// </summary>
		public Coroutine c_PeriodicLavaDamage;

		#endregion
	}
}
