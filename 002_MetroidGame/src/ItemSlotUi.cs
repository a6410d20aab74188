/*
 * Draws one square inventory slot from three sprites cut from the UI sheet, plus an optional icon,
 * and moves them all together through Position. The background is a component of the slot itself.
 * Both highlights are child Sprite objects whose visibility is switched by the two selection
 * flags. The icon is attached as a child and kept centred. Position reads and writes the sprites
 * the constructor creates, so it only works once construction has finished.
 */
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
        /// <summary>
        /// Centres the small icon in the slot by taking half the size difference on each axis; a 32
        /// x 32 icon, for example, would sit 16 pixels in from each edge.
        /// </summary>
        private static readonly Vector2 ICON_OFFSET = (SIZE - ItemIconUi.SMALL_SIZE) / 2;

        private SpriteComponent m_Background;
        // The highlights are child objects: a hidden component would also hide the icon below it.
        private Sprite m_BackgroundHighlight;
        private Sprite m_BorderHighlight;

        /// <summary>
        /// The top-left corner of the slot, in screen pixels.
        /// </summary>
        public Vector2 Position
        {
            get { return m_Background.Position; }
            set
            {
                m_Background.Position = value;
                m_BackgroundHighlight.C.Position = value;
                m_BorderHighlight.C.Position = value;

                // A slot may have no icon, so only the sprites move; an icon keeps the same
                // centring offset wherever the slot goes.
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
                // The previous icon leaves the hierarchy before the new one is added, so assigning
                // null simply empties the slot.
                if (m_Icon != null)
                    m_Icon.Remove();

                m_Icon = value;

                if (m_Icon != null)
                {
                    Add(m_Icon);
                    // The icon is forced to its small size before it is placed, because
                    // ICON_OFFSET is computed from SMALL_SIZE.
                    m_Icon.ShowLargeSize = false;
                    m_Icon.Position = Position + ICON_OFFSET;
                }
            }
        }

        public bool IsBorderSelected
        {
            get { return m_BorderHighlight.C.Visible; }
            set { m_BorderHighlight.C.Visible = value; }
        }

        public bool IsBackgroundSelected
        {
            get { return m_BackgroundHighlight.C.Visible; }
            set { m_BackgroundHighlight.C.Visible = value; }
        }

        public ItemSlotUi(GameObject parent)
            : base("ItemSlotUi", parent)
        {
            SpriteSheet uiSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");
            m_Background = new SpriteComponent();
            SetUpSlotSprite(m_Background, uiSheet, "InventorySlot");
            Add(m_Background);
            m_BackgroundHighlight = new Sprite(this);
            SetUpSlotSprite(m_BackgroundHighlight.C, uiSheet, "InventorySlotBackgroundSelected");
            m_BorderHighlight = new Sprite(this);
            SetUpSlotSprite(m_BorderHighlight.C, uiSheet, "InventorySlotBorderSelected");

            // Both highlights start hidden; callers light them through the two flags.
            IsBackgroundSelected = false;
            IsBorderSelected = false;
        }

        private static void SetUpSlotSprite(SpriteComponent sprite, SpriteSheet uiSheet, string frameName)
        {
            // All three slot sprites get the same screen-pixel space, group, size and camera
            // setting, so they stack exactly at one corner and ignore the camera.
            sprite.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            sprite.GroupId = 0;
            sprite.Texture = uiSheet.Texture;
            sprite.SourceRectangle = uiSheet.SourceRectangle(frameName);
            sprite.Size = SIZE;
            sprite.UseCameraPositioning = false;
        }
    }
}
