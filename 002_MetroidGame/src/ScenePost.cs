using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    /// <summary>
    /// A rendering stage whose Draw does nothing.
    /// </summary>
    public class ScenePost : RenderingStage
    {
        public ScenePost(RenderManager renderManager)
            :base(renderManager)
        {
        }

        public override void Draw(GameTime gameTime)
        {
        }
    }
}
