/*
 * Holds the shared state of one game session as public fields: the world, player, physics space,
 * camera, HUD and popup references, plus health, lava protection, weapon ranks and volume levels.
 * Other classes read and write these fields directly. The two health methods clamp at HealthMax
 * and at 0, and ResetForNewGame restores only the gameplay numbers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class GameStateComponent : FrameworkComponent
	{
		#region Constructors

		public GameStateComponent()
		{
		}

		#endregion

		#region Methods

		public void AddHealth(int amount)
		{
			// Only the upper bound is enforced here, so a negative amount passes through
			// unclamped.
			Health += amount;
			if (Health >= HealthMax)
				Health = HealthMax;
		}

		public void RemoveHealth(int amount)
		{
			Health -= amount;
			if (Health < 0)
				Health = 0;
		}

		public void ResetForNewGame()
		{
			// A new game starts at half of maximum health. Object references, pause state and
			// volumes are not touched by this reset.
			this.Health = 50;
			this.HealthMax = 100;
			this.LavaProtection = 0f;
			this.ShotDamage = 0;
			this.ShotRange = 0;
			this.ShotRate = 0;
			this.WinRoomFound = false;
		}

		#endregion

		#region Public Members

		public PhysicsSpace2d PhysicsSpace;

		public World World;
		public Player Player;
		public GameplayCamera Camera;

		public int Health;
		public int HealthMax;
		/// <summary>
		/// A fraction of lava damage to cancel; World subtracts (int)(10 * this) from each 10-point
		/// lava tick.
		/// </summary>
		public float LavaProtection;

		// These are "ranks" -- not raw values
		public int ShotRate;
		public int ShotRange;
		public int ShotDamage;

		public LargeMessageHud LowMessageDisplay;
		public LargeMessageHud MidMessageDisplay;
		public InventoryHud InventoryHud;
		public StatsPopup StatsPopup;
		public OptionsPopup OptionsPopup;
		public DirectionalSpriteLightComponent DirectionalLight;

		public bool IsPaused;
		public bool WinRoomFound;

		public float MusicMasterVolume = 1f;
		public float SoundMasterVolume = 1f;

		#endregion
	}
}
