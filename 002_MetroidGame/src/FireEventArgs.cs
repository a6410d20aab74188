/*
 * Carries the game time, muzzle position and facing direction to handlers of a fire event.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
	public class FireEventArgs : EventArgs
	{
		public GameTime GameTime;
		public Vector2 MuzzlePosition;
        public FacingDirection MuzzleDirection;
	}
}
