/*
 * Shorthands returning, as float seconds, the time since the last update (Dt) and the total game
 * time (T).
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public static class GameTimeExtensions
    {
        public static float Dt(this GameTime gameTime)
        {
            return (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
        public static float T(this GameTime gameTime)
        {
            return (float)gameTime.TotalGameTime.TotalSeconds;
        }
    }
}
