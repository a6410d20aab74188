/*
 * Gives a GameObject its own ContentManager, built on the game's service container, so the assets
 * loaded through it are released together when the component is disposed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    public class ContentManagerComponent : FrameworkComponent, IDisposable
    {
        public ContentManagerComponent(Game game)
        {
            ContentManager = new ContentManager(game.Services);
        }

        public virtual void Dispose()
        {
            if (ContentManager != null)
            {
                ContentManager.Dispose();
            }
        }

        public ContentManager ContentManager;
    }
}
