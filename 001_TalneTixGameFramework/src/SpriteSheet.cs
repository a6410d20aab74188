using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A texture holding many named frames. Frames are found by name or by their index in the
    /// sheet's order; an unknown name throws.
    /// </summary>
    public class SpriteSheet
    {
        private List<Rectangle> m_Rectangles = new List<Rectangle>();
        private Dictionary<string, int> m_Indexes = new Dictionary<string, int>();

        public Texture2D Texture { get; private set; }

        public SpriteSheet(Texture2D texture)
        {
            Texture = texture;
        }

        public void Add(string name, Rectangle rectangle)
        {
            m_Indexes.Add(name, m_Rectangles.Count);
            m_Rectangles.Add(rectangle);
        }

        public int GetIndex(string name)
        {
            return m_Indexes[name];
        }

        public Rectangle SourceRectangle(string name)
        {
            return m_Rectangles[GetIndex(name)];
        }

        public Rectangle SourceRectangle(int index)
        {
            return m_Rectangles[index];
        }
    }

    /// <summary>
    /// Reads a SpriteSheet .xnb: an external reference to its texture, then the frame count and
    /// each frame's name, X, Y, width and height (32-bit integers), in sheet order.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            SpriteSheet sheet = new SpriteSheet(input.ReadExternalReference<Texture2D>());
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                sheet.Add(name, new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()));
            }
            return sheet;
        }
    }
}
