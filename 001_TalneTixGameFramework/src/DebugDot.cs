/*
 * Draws a half-transparent square sprite in world pixel coordinates, 16 pixels by default, and
 * exposes its position as the center of the square rather than its top-left corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace TalneTix.GameFramework
{
    public class DebugDot: GameObject
    {
        SpriteComponent m_Sprite;

        public Vector2 Position
        {
            // The sprite's Position is its top-left corner, so half the size is added to get the
            // center: a corner at (10,10) with size 16 gives (18,18). The setter subtracts the
            // same offset.
            get { return m_Sprite.Position + m_Sprite.Size / 2f; }
            set { m_Sprite.Position = value - m_Sprite.Size / 2f; }
        }

        public float Size
        {
            get { return m_Sprite.Size.X; }
            // Resizing leaves the corner where it is, so the center returned by Position moves by
            // half the change in size.
            set { m_Sprite.Size.X = m_Sprite.Size.Y = value; }
        }

        public Vector4 Tint
        {
            get { return m_Sprite.Tint; }
            set { m_Sprite.Tint = value; }
        }

        public DebugDot(GameObject parent)
            : base("DebugDot", parent)
        {
            m_Sprite = new SpriteComponent()
            {
                Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelWhite"),
                Size = new Vector2(16, 16),
                Position = Vector2.Zero,
                UseCameraPositioning = true,               
                Alpha = .5f,
                CoordinateSystem = CoordinateSystem2d.WorldPixel
            };
            AddComponent(m_Sprite);
        }

    }
}
