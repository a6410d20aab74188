/*
 * A pooled on-screen item icon made of three parts: the item's sprite, right-aligned quantity text
 * and a small corner icon showing equipped, not equipped or infinity. Initialize must run before
 * any property is set, because the setters use those parts; it creates each part only when
 * missing, so a reused instance keeps them. SetFrom copies an item's quantity, equipped state and
 * sheet name, or hides everything for null. A quantity of -1 means infinite and shares the corner
 * icon with the equipped state, and showing the icon rebuilds both from the stored values.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class ItemIconUi : GameObject, IPooledObject
    {
        /// <summary>
        /// ShowLargeSize is read back by comparing the sprite size with LARGE_SIZE.
        /// </summary>
        public static readonly Vector2 LARGE_SIZE = new Vector2(64f, 64f);
        public static readonly Vector2 SMALL_SIZE = new Vector2(48f, 48f);

        /// <summary>
        /// Offsets from the icon's position, e.g. a large icon at (100, 200) puts the text at (165,
        /// 248) and the corner icon at (152, 252).
        /// </summary>
        private static readonly Vector2 QUANTITY_OFFSET_LARGE = new Vector2(65f, 48f);
        private static readonly Vector2 QUANTITY_OFFSET_SMALL = new Vector2(47f, 28f);
        private static readonly Vector2 EQUIPPED_OFFSET_LARGE = new Vector2(52f, 52f);
        private static readonly Vector2 EQUIPPED_OFFSET_SMALL = new Vector2(34f, 33f);

        /// <summary>
        /// Both must be assigned before Initialize, which reads them.
        /// </summary>
        public static Texture2D ItemIconsTexture;
        public static SpriteSheet ReferenceSheet;

        private SpriteComponent m_Sprite;
        private TextComponent m_QuantityText;
        private SpriteComponent m_CornerIcon;
        private SpriteSheet m_UiSheet;

        /// <summary>
        /// null hides the corner icon unless the quantity is infinite; true and false pick the
        /// equipped or not-equipped image.
        /// </summary>
        private bool? m_IsEquipped;
        public bool? IsEquipped
        {
            get { return m_IsEquipped; }
            set
            {
                m_IsEquipped = value;

                if (m_IsEquipped != null)
                {
                    m_CornerIcon.Visible = true;

                    if (m_IsEquipped.Value)
                    {
                        m_CornerIcon.SourceRectangle = m_UiSheet.SourceRectangle("ItemEquippedIcon");
                    }
                    else
                    {
                        m_CornerIcon.SourceRectangle = m_UiSheet.SourceRectangle("ItemNotEquippedIcon");
                    }
                }
                else if (Quantity != -1)
                {
                    m_CornerIcon.Visible = false;
                }
            }
        }

        public Vector2 Position
        {
            get { return m_Sprite.Position; }
            set
            {
                m_Sprite.Position = value;

                // Keeps the text and corner icon attached using the offsets for the current size.
                if (ShowLargeSize)
                {
                    m_QuantityText.Position = value + QUANTITY_OFFSET_LARGE;
                    m_CornerIcon.Position = Position + EQUIPPED_OFFSET_LARGE;
                }
                else
                {
                    m_QuantityText.Position = value + QUANTITY_OFFSET_SMALL;
                    m_CornerIcon.Position = Position + EQUIPPED_OFFSET_SMALL;
                }
            }
        }

        /// <summary>
        /// null shows no number; -1 shows the infinity icon instead of a number.
        /// </summary>
        private int? m_Quantity;
        public int? Quantity
        {
            get { return m_Quantity; }
            set
            {
                m_Quantity = value;

                // The old text is cleared on every assignment, including null.
                m_QuantityText.TextBuilder.Length = 0;

                if (m_Quantity != null && m_Quantity != -1)
                {
                    m_QuantityText.TextBuilder.Concat(m_Quantity.Value);
                }
                else if (m_Quantity == -1)
                {
                    m_CornerIcon.Visible = true;
                    m_CornerIcon.SourceRectangle = m_UiSheet.SourceRectangle("InfinityIcon");
                }
            }
        }

        private string m_SheetTextureName;
        public string SheetTextureName
        {
            get
            {
                return m_SheetTextureName;
            }
            set
            {
                m_SheetTextureName = value;
                // The name is looked up in the shared ReferenceSheet.
                m_Sprite.SourceRectangle = ReferenceSheet.SourceRectangle(m_SheetTextureName);
            }
        }

        public bool ShowLargeSize
        {
            get
            {
                // Large only when the sprite is exactly LARGE_SIZE; any other size counts as
                // small.
                return m_Sprite.Size == LARGE_SIZE;
            }
            set
            {
                if (value)
                {
                    m_Sprite.Size = LARGE_SIZE;
                    m_QuantityText.Position = Position + QUANTITY_OFFSET_LARGE;
                    m_CornerIcon.Position = Position + EQUIPPED_OFFSET_LARGE;
                }
                else
                {
                    m_Sprite.Size = SMALL_SIZE;
                    m_QuantityText.Position = Position + QUANTITY_OFFSET_SMALL;
                    m_CornerIcon.Position = Position + EQUIPPED_OFFSET_SMALL;
                }
            }
        }

        public bool Visible
        {
            get { return m_Sprite.Visible; }
            set
            {
                m_Sprite.Visible = value;

                if (value)
                {
                    // these two function calls repair the visibility of my members, if needed
                    m_CornerIcon.Visible = Quantity == -1 || IsEquipped != null;
                    // Reassigning Quantity rebuilds the text cleared by hiding, and for -1 resets
                    // the corner image to infinity, so an infinite item shows the infinity icon
                    // even when it is also equipped.
                    Quantity = Quantity;
                }
                else
                {
                    // Hiding clears the text but keeps m_Quantity so showing again can restore it.
                    m_CornerIcon.Visible = false;
                    m_QuantityText.TextBuilder.Length = 0;
                }
            }
        }

        /// <summary>
        /// Only sets the name; the parts are created later by Initialize.
        /// </summary>
        public ItemIconUi()
        {
            Name = "ItemIconUi";
        }

        /// <summary>
        /// Hides first, then clears the stored quantity and state, so a later Visible = true shows
        /// neither text nor corner icon.
        /// </summary>
        public void HideAll()
        {
            Visible = false;
            Quantity = null;
            IsEquipped = null;
        }

        /// <summary>
        /// temporaryParent is used only for its content manager, to load the font and UI sheet.
        /// Each call ends by switching to the small size and positioning the parts for it.
        /// </summary>
        public void Initialize(GameObject temporaryParent)
        {
            if (m_Sprite == null)
            {
                m_Sprite = new SpriteComponent();
                m_Sprite.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
                m_Sprite.GroupId = 0;
                m_Sprite.Texture = ItemIconsTexture;
                m_Sprite.SourceRectangle = ReferenceSheet.SourceRectangle(0);
                m_Sprite.UseCameraPositioning = false;
                Add(m_Sprite);
            }

            if (m_QuantityText == null)
            {
                m_QuantityText = new TextComponent();
                m_QuantityText.Color = Color.White;
                m_QuantityText.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
                m_QuantityText.Font = temporaryParent.Content.Load<SpriteFont>("Content/Fonts/SmallFont");
                m_QuantityText.GroupId = 0;
                m_QuantityText.HorizontalAlignment = TextHorizontalAlignment.Right;
                m_QuantityText.IsShadowed = true;
                m_QuantityText.Size = 16f;
                Add(m_QuantityText);
            }

            if (m_CornerIcon == null)
            {
                m_UiSheet = temporaryParent.Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");

                m_CornerIcon = new SpriteComponent();
                m_CornerIcon.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
                m_CornerIcon.GroupId = 0;
                m_CornerIcon.Texture = m_UiSheet.Texture;
                m_CornerIcon.SourceRectangle = m_UiSheet.SourceRectangle("ItemEquippedIcon");
                m_CornerIcon.Size = new Vector2(16f, 17f);
                m_CornerIcon.UseCameraPositioning = false;
                Add(m_CornerIcon);
            }

            ShowLargeSize = false;
        }

        /// <summary>
        /// Visible = true comes last and re-applies Quantity, so for an infinite item the infinity
        /// image replaces the equipped one set just before.
        /// </summary>
        public void SetFrom(Item item)
        {
            if (item == null)
            {
                HideAll();
                return;
            }

            Quantity = item.Quantity;
            IsEquipped = item.IsEquipped;
            SheetTextureName = item.SheetTextureName;
            Visible = true;
        }
    }
}
