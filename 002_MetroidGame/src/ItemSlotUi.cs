using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// One inventory slot: a slot background, a background highlight (wielded or discovered), a
    /// border highlight (the cursor) and the small item icon drawn over them.
    /// </summary>
    public class ItemSlotUi : GameObject
    {
        public static readonly Vector2 SIZE = new Vector2(64f, 64f);
        private static readonly Vector2 ICON_OFFSET = (SIZE - ItemIconUi.SMALL_SIZE) / 2;

        private SpriteComponent m_Background;
        private SpriteComponent m_BackgroundHighlight;
        private SpriteComponent m_BorderHighlight;

        /// <summary>
        /// The top-left corner of the slot, in screen pixels.
        /// </summary>
        public Vector2 Position
        {
            get { return m_Background.Position; }
            set
            {
                m_Background.Position = value;
                m_BackgroundHighlight.Position = value;
                m_BorderHighlight.Position = value;

                if (m_Icon != null)
                    m_Icon.Position = value + ICON_OFFSET;
            }
        }

        private ItemIconUi m_Icon;
        public ItemIconUi Icon
        {
            get { return m_Icon; }
            set
            {
                if (m_Icon != null)
                    m_Icon.Remove();

                m_Icon = value;

                if (m_Icon != null)
                {
                    Add(m_Icon);
                    m_Icon.ShowLargeSize = false;
                    m_Icon.Position = Position + ICON_OFFSET;
                }
            }
        }

        public bool IsBorderSelected
        {
            get { return m_BorderHighlight.Visible; }
            set { m_BorderHighlight.Visible = value; }
        }

        public bool IsBackgroundSelected
        {
            get { return m_BackgroundHighlight.Visible; }
            set { m_BackgroundHighlight.Visible = value; }
        }

        public ItemSlotUi(GameObject parent)
            : base("ItemSlotUi", parent)
        {
            SpriteSheet uiSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");
            m_Background = AddSlotSprite(uiSheet, "InventorySlot");
            m_BackgroundHighlight = AddSlotSprite(uiSheet, "InventorySlotBackgroundSelected");
            m_BorderHighlight = AddSlotSprite(uiSheet, "InventorySlotBorderSelected");

            IsBackgroundSelected = false;
            IsBorderSelected = false;
        }

        private SpriteComponent AddSlotSprite(SpriteSheet uiSheet, string frameName)
        {
            SpriteComponent sprite = new SpriteComponent();
            sprite.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            sprite.GroupId = 0;
            sprite.Texture = uiSheet.Texture;
            sprite.SourceRectangle = uiSheet.SourceRectangle(frameName);
            sprite.Size = SIZE;
            sprite.UseCameraPositioning = false;
            Add(sprite);
            return sprite;
        }
    }
}
