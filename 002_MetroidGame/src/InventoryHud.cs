/*
 * Builds and drives the heads-up inventory bar: five quickslot icons with grey numerals 1 to 5
 * underneath, plus a larger icon for the wielded item on a backing sprite to the right. Every
 * frame the update callback calls Refresh, which copies the first five entries of
 * Inventory.Quickslots and Inventory.WieldedItem into the icons. The input handler reads number
 * keys 1 to 5 and either toggles equipping or wields the item in that slot. The next Refresh then
 * shows the change. Selection borders are driven only through SelectedSlot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using System;
using System.Collections.Generic;

namespace MetroidGame
{
    public class InventoryHud : GameObject
    {
        // Layout data.
        private static readonly Vector2 POSITION = new Vector2(559, 38);
        /// <summary>
        /// Slot i sits at POSITION.X + 67 * i, so slot 0 is at x 559 and slot 4 at x 827, both at y
        /// 62.
        /// </summary>
        private const float SLOT_SPACING_X = 67;
        private const float SLOT_TOP_Y = 24;
        /// <summary>
        /// The numeral is placed relative to the slot, so slot 0's "1" lands at (587, 33).
        /// </summary>
        private static readonly Vector2 SLOT_NUMERAL_OFFSET = new Vector2(28, -29);

        public InventoryHud(GameObject parent)
            : base("InventoryHud", parent)
        {
            for (int i = 0; i < 5; i++)
            {
                var itemSlot = new ItemSlotUi(this)
                {
                    Position = new Vector2(POSITION.X + i * SLOT_SPACING_X, POSITION.Y + SLOT_TOP_Y),
                    Icon = ObjectPool.Take<ItemIconUi>()
                };
                // Pooled icons are blanked here so an empty slot draws nothing until Refresh fills
                // it.
                itemSlot.Icon.Visible = false;
                itemSlot.Icon.Quantity = null;
                itemSlot.Icon.IsEquipped = null;
                m_ItemSlots.Add(itemSlot);

                var numeral = new Text(this);
                numeral.C.Color = new Color(0.5f, 0.5f, 0.5f);
                numeral.C.Alpha = 0.9f;
                numeral.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
                numeral.C.Font = Content.Load<SpriteFont>("Content/Fonts/SmallFont");
                numeral.C.GroupId = 0;
                numeral.C.HorizontalAlignment = TextHorizontalAlignment.Center;
                numeral.C.IsShadowed = true;
                numeral.C.Position = itemSlot.Position + SLOT_NUMERAL_OFFSET;
                numeral.C.Size = 18;
                // Numerals are 1-based, so index 0 shows "1", matching key D1.
                numeral.C.TextBuilder.Concat(i + 1);
                m_Numerals.Add(numeral);
            }

            {
                // The active item backing appears to the right of the quickslots.
                var gfxRects = Content.Load<SpriteSheet>("Content/SpriteSheets/UiElements");
                m_ActiveBackground = new Sprite(this);
                m_ActiveBackground.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
                m_ActiveBackground.C.GroupId = 0;
                // The backing lands at (922, 37), past the last quickslot, and the active icon is
                // inset by 8 pixels to (930, 45).
                m_ActiveBackground.C.Position = POSITION + new Vector2(363, -1);
                m_ActiveBackground.C.Size = new Vector2(80, 80);
                m_ActiveBackground.C.SourceRectangle = gfxRects.SourceRectangle("InventorySlotLarge");
                m_ActiveBackground.C.Texture = gfxRects.Texture;

                m_ActiveIcon = ObjectPool.Take<ItemIconUi>();
                m_ActiveIcon.Position = m_ActiveBackground.C.Position + new Vector2(8, 8);
                m_ActiveIcon.ShowLargeSize = true;
                m_ActiveIcon.HideAll();
                Add(m_ActiveIcon);

                Add(new UpdateableComponent(OnUpdate));
                Add(new InputHandlerComponent(HandleInput));
            }
        }

        /// <summary>
        /// Plays the warning sound and starts the red flash on the active-item backing defined in
        /// LowAmmoFlash.
        /// </summary>
        public void DoLowAmmoWarning()
        {
            SoundBank.Play("LowAmmoWarning");
            c_LowAmmoFlash.Start();
        }

        public int? SelectedSlot
        {
            get
            {
                return m_SelectedSlot;
            }
            set
            {
                m_SelectedSlot = value;
                // A null selection maps to -1, which matches no index, so every border is cleared.
                // Any value outside 0 to 4 also clears them all.
                var index = m_SelectedSlot ?? -1;
                for (var i = 0; i < m_ItemSlots.Count; i++)
                {
                    m_ItemSlots[i].IsBorderSelected = (i == index);
                }
            }
        }

        // Pulls data from Inventory.Quickslots.
        public void Refresh()
        {
            // The loop runs over the five slot widgets, so Inventory.Quickslots must hold at least
            // five entries. Null entries are passed straight to SetFrom.
            for (var index = 0; index < m_ItemSlots.Count; index++)
            {
                m_ItemSlots[index].Icon.SetFrom(Inventory.Quickslots[index]);
                // A slot's background is highlighted when it holds the same item reference as the
                // wielded item.
                if (Inventory.Quickslots[index] == Inventory.WieldedItem)
                {
                    m_ItemSlots[index].IsBackgroundSelected = true;
                }
                else
                {
                    m_ItemSlots[index].IsBackgroundSelected = false;
                }
            }

            m_ActiveIcon.SetFrom(Inventory.WieldedItem);
        }

        private void HandleInput(InputContext inputContext)
        {
            // Equip/unequip or wield an item in one of the quickslots with the number keys.
            Item item = null;

            // The else-if chain handles only one number key per frame, and lower keys win if
            // several are pressed together.
            if (inputContext.IsSinglePress(Keys.D1))
            {
                item = Inventory.Quickslots[0];
            }
            else if (inputContext.IsSinglePress(Keys.D2))
            {
                item = Inventory.Quickslots[1];
            }
            else if (inputContext.IsSinglePress(Keys.D3))
            {
                item = Inventory.Quickslots[2];
            }
            else if (inputContext.IsSinglePress(Keys.D4))
            {
                item = Inventory.Quickslots[3];
            }
            else if (inputContext.IsSinglePress(Keys.D5))
            {
                item = Inventory.Quickslots[4];
            }

            if (item != null)
            {
                if (item.Type == ItemType.Equippable)
                {
                    // IsEquipped is read back after assignment. If it still equals the old value,
                    // the toggle did not take, and the disabled tone plays instead of an equip or
                    // unequip sound.
                    var previous = item.IsEquipped.Value;
                    item.IsEquipped = !item.IsEquipped.GetValueOrDefault();

                    if (item.IsEquipped != previous)
                    {
                        if (item.IsEquipped.GetValueOrDefault())
                        {
                            SoundBank.Play("ItemEquip");
                        }
                        else
                        {
                            SoundBank.Play("ItemUnequip");
                        }
                    }
                    else
                    {
                        SoundBank.Play("MenuDisabledTone");
                    }
                }
                else if (item.Type == ItemType.Wieldable)
                {
                    // Pressing the key of the item already wielded does nothing and plays no
                    // sound.
                    if (Inventory.WieldedItem != item)
                    {
                        Inventory.WieldedItem = item;
                        SoundBank.Play("MenuMove");
                    }
                }
            }
        }

        private void OnUpdate(GameTime gameTime)
        {
            // Refreshing every frame keeps the icons in step with inventory changes made anywhere,
            // including by HandleInput.
            Refresh();
        }

        /// <summary>
        /// Each step returns a 0.08-second wait, giving red, white, red, white over 0.32 seconds.
        /// The sequence ends white so the backing returns to its normal tint before Command.Stop.
        /// </summary>
        private Command LowAmmoFlash(int step)
        {
            switch (step)
            {
                case 0:
                    m_ActiveBackground.C.Tint = Color.Red.ToVector4();
                    return Command.WaitSeconds(0.08f);

                case 1:
                    m_ActiveBackground.C.Tint = Color.White.ToVector4();
                    return Command.WaitSeconds(0.08f);

                case 2:
                    m_ActiveBackground.C.Tint = Color.Red.ToVector4();
                    return Command.WaitSeconds(0.08f);

                case 3:
                    m_ActiveBackground.C.Tint = Color.White.ToVector4();
                    return Command.WaitSeconds(0.08f);

                default:
                    return Command.Stop();
            }
        }

        private Coroutine c_LowAmmoFlash;
        private Sprite m_ActiveBackground;
        private ItemIconUi m_ActiveIcon;
        private List<ItemSlotUi> m_ItemSlots = new List<ItemSlotUi>();
        private List<Text> m_Numerals = new List<Text>();
        private int? m_SelectedSlot = null;
    }
}
