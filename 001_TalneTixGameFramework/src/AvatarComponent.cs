/*
 * Holds an avatar's description, renderer and pose data, and fills the description either from the
 * primary player's signed-in gamer profile or with a random avatar. GetFromGamer starts an
 * asynchronous request that Avatar_Loaded completes. Randomize is the fallback on both paths and
 * drops the current renderer first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class AvatarComponent : RenderableComponent, IDisposable
    {
        public AvatarComponent()
        {
        }

        public void Dispose()
        {
            // Only a live renderer is disposed, and the field is then nulled so later Dispose or
            // Randomize calls skip it.
            if (Renderer != null && !Renderer.IsDisposed)
            {
                Renderer.Dispose();
                Renderer = null;
            }
        }

        public void GetFromGamer()
        {
            var index = Owner.Game.PrimaryPlayer;
            // A null PrimaryPlayer, or a player who is not signed in, gets a random avatar
            // instead.
            if (index != null && Gamer.SignedInGamers[index.Value] != null)
            {
                AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[index.Value], Avatar_Loaded, null);
            }
            else
            {
                Randomize();
            }
        }

        public void Randomize()
        {
            Dispose();
            Description = null;
            Description = AvatarDescription.CreateRandom();
        }

        protected void Avatar_Loaded(IAsyncResult result)
        {
            // EndGetFromGamer throws here if the request failed; a random avatar stands in then.
            try
            {
                Description = AvatarDescription.EndGetFromGamer(result);
            }
            catch (Exception)
            {
                Randomize();
            }
        }

        public static readonly float STANDARD_HEIGHT = 1.550995f;

		public Matrix[] CustomPose;

        public AvatarDescription Description;

        public AvatarRenderer Renderer;

		public static Matrix[] AdjustedBindPose;
    }
}
