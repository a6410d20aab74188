/*
 * Holds the game's shared render targets and creates them in two steps. Initialize makes the scene
 * color and normal buffers at back-buffer size, the automap, and, only when debug commands are on,
 * the tileset buffers. InitializeItemIconTargets runs separately because its four buffers take
 * their size from the item pickup sprite sheet, which needs a ContentManager. Until each step has
 * run, its fields stay null.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework.Content;

namespace MetroidGame
{
    public static class RenderTargets
    {
        public static Color BackgroundColor = Color.Black;
        public static RenderTarget2D ColorBuffer;
        public static RenderTarget2D NormalBuffer;

        public static RenderTarget2D TilesetColorBuffer;
        public static RenderTarget2D TilesetNormalBuffer;
        public static RenderTarget2D TilesetOutputBuffer;

        public static RenderTarget2D ItemIconColorBuffer;
        public static RenderTarget2D ItemIconNormalBuffer;
        public static RenderTarget2D ItemIconTempBuffer;
        public static RenderTarget2D ItemIconOutputBuffer;

        public static RenderTarget2D Automap;

        public static void Initialize(GraphicsDevice graphics)
        {
            ColorBuffer = new RenderTarget2D(graphics,
                graphics.PresentationParameters.BackBufferWidth,
                graphics.PresentationParameters.BackBufferHeight);
            NormalBuffer = new RenderTarget2D(graphics,
                graphics.PresentationParameters.BackBufferWidth,
                graphics.PresentationParameters.BackBufferHeight);

            // Two extra cells per axis beyond the world grid; for example, a 10 by 8 world with
            // 4-pixel cells gives a 48 by 40 target. Mipmaps are requested only when
            // TileDisplayResolution is below 48, and no depth buffer is allocated.
            Automap = new RenderTarget2D(graphics, 
                (int)((World.SIZE.X + 2) * AutomapCell.SIZE.X), 
                (int)((World.SIZE.Y + 2) * AutomapCell.SIZE.Y),
                DebugSettings.TileDisplayResolution < 48, SurfaceFormat.Color, DepthFormat.None);

            if (DebugSettings.DebugCommandsEnabled)
            {
                // Without debug commands these three targets are never created and stay null.
                int w = 240,
                    h = 960;
                TilesetColorBuffer = new RenderTarget2D(graphics, w, h);
                TilesetNormalBuffer = new RenderTarget2D(graphics, w, h);
                TilesetOutputBuffer = new RenderTarget2D(graphics, w, h);
            }
        }
        public static void InitializeItemIconTargets(GraphicsDevice graphics, ContentManager content)
        {
            // yes, this is awkward. this exists because we need to know the texture size of the itempickup sheet.
            SpriteSheet pickupSheet = content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups");
            // All four icon targets share the sheet texture's exact width and height.
            ItemIconColorBuffer = new RenderTarget2D(graphics, pickupSheet.Texture.Width, pickupSheet.Texture.Height);
            ItemIconNormalBuffer = new RenderTarget2D(graphics, pickupSheet.Texture.Width, pickupSheet.Texture.Height);
            ItemIconTempBuffer = new RenderTarget2D(graphics, pickupSheet.Texture.Width, pickupSheet.Texture.Height);
            ItemIconOutputBuffer = new RenderTarget2D(graphics, pickupSheet.Texture.Width, pickupSheet.Texture.Height);
        }
    }
}
