/*
 * An inventory screen that shows non-quickslot items in a 5×5 grid and lets the player move a
 * selection through them and through a quickslot row above the grid. m_Selection holds X as the
 * column and Y as the row, and Y = -1 stands for the quickslot row, where X is the quickslot
 * index. HandleInput handles Tab focus switching with RecipesPanel, arrow-key movement through
 * repeat handlers, number keys that put the selected grid item into a quickslot, and a confirm key
 * that equips or wields. OnUpdate rebuilds every icon from Inventory each frame and marks the
 * selection. The public InfoPanel and RecipesPanel fields must be assigned before IsVisible, the
 * HasFocus setter or input handling run, because all of them dereference these fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using TalneTix.GameFramework;

using IO = System.IO;

namespace MetroidGame
{
    public class ItemGridUi : GameObject
    {
        private Vector2 m_TopLeft;

        public Vector2 TopLeft
        {
            get { return m_TopLeft; }
            set
            {
                m_TopLeft = value;

                // Slots are 65 pixels apart. For example, row 2, column 3 is placed at TopLeft +
                // (195, 130).
                for ( int iRow = 0; iRow < m_ItemSlots.GetLength(0); iRow++ )
                {
                    for ( int iColumn = 0; iColumn < m_ItemSlots.GetLength(1); iColumn++ )
                    {
                        m_ItemSlots[iRow, iColumn].Position = m_TopLeft + new Vector2(
                            iColumn * 65f,
                            iRow * 65f);
                    }
                }

                // The hint text sits at a fixed offset of (164, 338) from the grid's top-left
                // corner.
                m_QuickslotHintText.C.Position = value + new Vector2(164, 338);
            }
        }

        public InfoPanelUi InfoPanel;
        public RecipesUi RecipesPanel;

        private InventoryHud m_InventoryHud;

        private RenderableComponent m_Renderable;

        /// <summary>
        /// The first dimension is rows and the second is columns. All bounds checks and index math
        /// read these lengths.
        /// </summary>
        private ItemSlotUi[,] m_ItemSlots = new ItemSlotUi[5,5];

        /// <summary>
        /// X is the column and Y is the row. Y = -1 means the quickslot row, where X picks
        /// quickslots 0–4.
        /// </summary>
        private Point m_Selection = new Point(0, 0);

        private bool m_HasFocus = true;
        public bool HasFocus
        {
            get { return m_HasFocus; }
            set
            {
                m_HasFocus = value;
                // Gaining focus refreshes both panels from the current selection. Losing focus
                // leaves them as they are.
                if ( m_HasFocus )
                {
                    Item selectedItem = GetSelectedItem();
                    RecipesPanel.SetFrom(selectedItem);
                    InfoPanel.ShowItem(selectedItem);
                }
            }
        }

        public bool IsVisible
        {
            get { return m_Renderable.Visible; }
            set
            {
                m_Renderable.Visible = value;

                // Input handling follows visibility, so a hidden grid ignores keys.
                Find<InputHandlerComponent>().IsActive = value;

                if ( m_Renderable.Visible )
                {
                    // Both showing and hiding return the selection to the top-left slot, where the
                    // quickslot hint shows.
                    m_Selection = new Point(0, 0);
                    m_QuickslotHintText.C.Visible = true;
                    Item selectedItem = GetSelectedItem();
                    InfoPanel.ShowItem(selectedItem);
                    RecipesPanel.SetFrom(selectedItem);
                    // Showing the grid always gives focus to the grid and takes it from the
                    // recipes panel.
                    HasFocus = true;
                    RecipesPanel.HasFocus = false;
                }
                else
                {
                    m_Selection = new Point(0, 0);
                }
            }
        }

        private InputRepeatHandler m_UpRepeatHandler;
        private InputRepeatHandler m_DownRepeatHandler;
        private InputRepeatHandler m_LeftRepeatHandler;
        private InputRepeatHandler m_RightRepeatHandler;

        private Text m_QuickslotHintText;

        public ItemGridUi(GameObject parent)
            : base("ItemGridUi", parent)
        {
            m_Renderable = new RenderableComponent();
            m_Renderable.Visible = false;
            Add(m_Renderable);

            m_InventoryHud = this.GameState().InventoryHud;

            // Each slot gets its own pooled icon. UpdateIconsFromInventory later fills the icon
            // through SetFrom.
            for ( int iRow = 0; iRow < m_ItemSlots.GetLength(0); iRow++ )
            {
                for ( int iColumn = 0; iColumn < m_ItemSlots.GetLength(1); iColumn++ )
                {
                    m_ItemSlots[iRow, iColumn] = new ItemSlotUi(this);

                    var icon = ObjectPool.Take<ItemIconUi>();
                    m_ItemSlots[iRow, iColumn].Icon = icon;
                }
            }

            // Icons are filled once here, so the grid has content before the first update.
            UpdateIconsFromInventory();

            m_QuickslotHintText = new Text(this);
            m_QuickslotHintText.C.Alpha = 0.5f;
            m_QuickslotHintText.C.Color = Color.White;
            m_QuickslotHintText.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_QuickslotHintText.C.Font = Content.Load<SpriteFont>("Content/Fonts/HudFontSmall");
            m_QuickslotHintText.C.GroupId = 0;
            m_QuickslotHintText.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_QuickslotHintText.C.IsShadowed = true;
            m_QuickslotHintText.C.Size = 16f;
            m_QuickslotHintText.C.TextBuilder.Append("1-5: Swap With Quickslot");

            m_Selection = new Point(0, 0);

            // Each arrow key has its own repeat handler whose CommandAction is the matching move
            // method. HandleInput feeds each handler its key state.
            m_UpRepeatHandler = new InputRepeatHandler();
            m_UpRepeatHandler.CommandAction = MoveUp;

            m_DownRepeatHandler = new InputRepeatHandler();
            m_DownRepeatHandler.CommandAction = MoveDown;

            m_LeftRepeatHandler = new InputRepeatHandler();
            m_LeftRepeatHandler.CommandAction = MoveLeft;

            m_RightRepeatHandler = new InputRepeatHandler();
            m_RightRepeatHandler.CommandAction = MoveRight;

            Add(
                new UpdateableComponent(
                    OnUpdate));

            Add(
                new InputHandlerComponent(
                    HandleInput));
        }

        private void HandleInput(InputContext inputContext)
        {
            // Tab switches focus only while the recipes panel has recipes. Otherwise focus is
            // forced back to the grid, so the panel cannot keep it.
            if ( RecipesPanel.HasRecipes() )
            {
                if ( inputContext.IsSinglePress(Keys.Tab) )
                {
                    if ( HasFocus )
                    {
                        HasFocus = false;
                        RecipesPanel.HasFocus = true;
                    }
                    else
                    {
                        HasFocus = true;
                        RecipesPanel.HasFocus = false;
                    }

                    SoundBank.Play("MenuMove", 1, -1);
                }
            }
            else
            {
                if ( !HasFocus )
                {
                    HasFocus = true;
                    RecipesPanel.HasFocus = false;
                }
            }

            // While the recipes panel has focus, the grid ignores navigation, quickslot keys and
            // confirm.
            if ( !HasFocus )
            {
                return;
            }

            // The selection is saved before movement, so a change can be detected at the end and
            // the sound and panel refresh happen once.
            var startingSelection = m_Selection;

            // All four handlers are updated on every call, so two held directions can both move
            // the selection in the same call.
            m_LeftRepeatHandler.UpdateInput(
                inputContext.CurrentGameTime,
                inputContext.IsDown(Keys.Left));

            m_RightRepeatHandler.UpdateInput(
                inputContext.CurrentGameTime,
                inputContext.IsDown(Keys.Right));

            m_UpRepeatHandler.UpdateInput(
                inputContext.CurrentGameTime,
                inputContext.IsDown(Keys.Up));

            m_DownRepeatHandler.UpdateInput(
                inputContext.CurrentGameTime,
                inputContext.IsDown(Keys.Down));

            // The item is read after movement, so number keys and confirm act on the newly
            // selected slot.
            var selectedItem = GetSelectedItem();

            // This is true when the selection is in a grid row, not the quickslot row, so number
            // keys only assign items from the grid.
            bool isSelectedItemQuickslot = (m_Selection.Y != -1);

            if ( isSelectedItemQuickslot )
            {
                if ( inputContext.IsSinglePress(Keys.D1) )
                {
                    // The item goes into quickslot 0, the inventory is re-sorted and the HUD
                    // refreshed. The selection then follows the item to that quickslot, which also
                    // triggers the change handling below.
                    Inventory.Quickslots[0] = selectedItem;
                    Inventory.Sort();

                    m_InventoryHud.Refresh();
                    SoundBank.Play("MenuItemSwap");

                    m_Selection = new Point(0, -1);
                }

                if ( inputContext.IsSinglePress(Keys.D2) )
                {
                    Inventory.Quickslots[1] = selectedItem;
                    Inventory.Sort();

                    m_InventoryHud.Refresh();
                    SoundBank.Play("MenuItemSwap");

                    m_Selection = new Point(1, -1);
                }

                if ( inputContext.IsSinglePress(Keys.D3) )
                {
                    Inventory.Quickslots[2] = selectedItem;
                    Inventory.Sort();

                    m_InventoryHud.Refresh();
                    SoundBank.Play("MenuItemSwap");

                    m_Selection = new Point(2, -1);
                }

                if ( inputContext.IsSinglePress(Keys.D4) )
                {
                    Inventory.Quickslots[3] = selectedItem;
                    Inventory.Sort();

                    m_InventoryHud.Refresh();
                    SoundBank.Play("MenuItemSwap");

                    m_Selection = new Point(3, -1);
                }

                if ( inputContext.IsSinglePress(Keys.D5) )
                {
                    Inventory.Quickslots[4] = selectedItem;
                    Inventory.Sort();

                    m_InventoryHud.Refresh();
                    SoundBank.Play("MenuItemSwap");

                    m_Selection = new Point(4, -1);
                }
            }

            // Enter, Space and the gamepad A button all confirm the selection.
            if ( 
                inputContext.IsSinglePress(Keys.Enter) || 
                inputContext.IsSinglePress(Keys.Space) ||
                inputContext.IsSinglePress(Buttons.A))
            {
                if ( null != selectedItem )
                {
                    if ( selectedItem.Type == ItemType.Equippable )
                    {
                        var previouslyEquipped = selectedItem.IsEquipped;

                        // IsEquipped is a nullable bool. A null value stays null, and any other
                        // value is toggled.
                        selectedItem.IsEquipped = 
                            selectedItem.IsEquipped.HasValue
                            ? 
                            !selectedItem.IsEquipped : 
                            null;

                        // If a non-null state is the same after the assignment, the toggle did not
                        // take and the disabled tone plays. A null state takes the else branch and
                        // only refreshes the info panel, with no sound.
                        if ( previouslyEquipped == selectedItem.IsEquipped && selectedItem.IsEquipped.HasValue )
                        {
                            SoundBank.Play("MenuDisabledTone");
                        }
                        else
                        {
                            InfoPanel.ShowItem(selectedItem);

                            if ( selectedItem.IsEquipped.HasValue && 
                                 selectedItem.IsEquipped.Value )
                            {
                                SoundBank.Play("ItemEquip");
                            }
                            else if ( 
                                selectedItem.IsEquipped.HasValue &&
                                false == selectedItem.IsEquipped.Value)
                            {
                                SoundBank.Play("ItemUnequip");
                            }
                        }
                    }
                    else if ( selectedItem.Type == ItemType.Wieldable )
                    {
                        // Wieldable items become the wielded item. The grid marks it with a
                        // background highlight each frame.
                        Inventory.WieldedItem = selectedItem;
                        InfoPanel.ShowItem(selectedItem);

                        SoundBank.Play("MenuMove");
                    }
                }

                // The HUD refreshes on every confirm press, even on an empty slot.
                m_InventoryHud.Refresh();
            }

            if ( startingSelection != m_Selection )
            {
                SoundBank.Play("MenuMove");
                // selectedItem was read after movement, so both panels show the item at the new
                // selection.
                InfoPanel.ShowItem(selectedItem);
                RecipesPanel.SetFrom(selectedItem);

                // The swap hint is hidden on the quickslot row, where the number keys do nothing.
                if ( -1 == m_Selection.Y )
                {
                    m_QuickslotHintText.C.Visible = false;
                }
                else
                {
                    m_QuickslotHintText.C.Visible = true;
                }
            }
        }

        private void OnUpdate(GameTime gameTime)
        {
            // Icons are rebuilt every frame, so the grid follows inventory changes made elsewhere.
            UpdateIconsFromInventory();
        }

        private Item GetSelectedItem()
        {
            if ( -1 == m_Selection.Y )
            {
                // On the quickslot row, X indexes Inventory.Quickslots directly.
                return Inventory.Quickslots[m_Selection.X];
            }
            else
            {
                // Grid cells map row by row to the non-quickslot item index. For example, row 2,
                // column 3 gives 2*5+3 = 13.
                var itemIndex = (m_Selection.Y * m_ItemSlots.GetLength(1)) + m_Selection.X;
                return Inventory.GetNonQuickslotItemByIndex(itemIndex);
            }
        }

        private void MoveUp()
        {
            m_Selection.Y--;

            // Moving up stops at the quickslot row (-1).
            if ( m_Selection.Y < -1 )
            {
                m_Selection.Y = -1;
            }
        }

        private void MoveDown()
        {
            m_Selection.Y++;

            // Moving down stops at the last grid row (4).
            if ( m_Selection.Y >= m_ItemSlots.GetLength(0) )
            {
                m_Selection.Y = m_ItemSlots.GetLength(0) - 1;
            }
        }

        private void MoveLeft()
        {
            m_Selection.X--;

            // Moving left past column 0 wraps to the end of the row above. For example, (0,2)
            // becomes (4,1). On the quickslot row, MoveUp cannot change Y, so X is clamped back to
            // 0.
            if ( m_Selection.X < 0 )
            {
                var selectionYBeforeMove = m_Selection.Y;

                MoveUp();

                if ( selectionYBeforeMove != m_Selection.Y )
                {
                    m_Selection.X = m_ItemSlots.GetLength(1) - 1;
                }
                else
                {
                    m_Selection.X = 0;
                }
            }
        }

        private void MoveRight()
        {
            m_Selection.X++;

            // Moving right past the last column wraps to the start of the row below. For example,
            // (4,-1) enters the grid at (0,0). On the last row, Y cannot change, so X stays at 4.
            if ( m_Selection.X >= m_ItemSlots.GetLength(1) )
            {
                var selectionYBeforeMove = m_Selection.Y;

                MoveDown();

                if ( selectionYBeforeMove != m_Selection.Y )
                {
                    m_Selection.X = 0;
                }
                else
                {
                    m_Selection.X = m_ItemSlots.GetLength(1) - 1;
                }
            }
        }

        private void UpdateIconsFromInventory()
        {
            int itemsIndex = 0;
            ItemSlotUi itemSlot;
            Item item;

            // Foreach over a 2D array visits slots row by row. This is the same order as the index
            // that GetSelectedItem computes.
            foreach ( var itemSlotUi in m_ItemSlots )
            {
                itemSlot = itemSlotUi;

                itemSlot.IsBorderSelected = false;
                itemSlot.IsBackgroundSelected = false;

                item = null;

                // Items already in a quickslot are skipped, so each slot gets the next
                // non-quickslot item. Once the items run out, the slot gets null and shows empty.
                while ( itemsIndex < Inventory.Items.Count )
                {
                    if ( false == Inventory.Quickslots.Contains(Inventory.Items[itemsIndex]) )
                    {
                        break;
                    }

                    itemsIndex++;
                }

                if ( itemsIndex < Inventory.Items.Count )
                {
                    item = Inventory.Items[itemsIndex];
                    itemsIndex++;
                }

                itemSlot.Icon.SetFrom(item);

                // The wielded item is marked with a background highlight rather than a border.
                if ( null != item && item == Inventory.WieldedItem )
                {
                    itemSlot.IsBackgroundSelected = true;
                }
            }

            // The HUD's quickslot highlight is cleared each frame. It is set again only when the
            // grid has focus and the selection is on the quickslot row.
            m_InventoryHud.SelectedSlot = null;

            if ( HasFocus )
            {
                // A grid selection gets a border on its slot. A quickslot selection is passed to
                // the HUD as an index instead.
                if ( 
                    m_Selection.X >= 0 &&
                    m_Selection.X < m_ItemSlots.GetLength(1) &&
                    m_Selection.Y >= 0 &&
                    m_Selection.Y < m_ItemSlots.GetLength(0) )
                {
                    m_ItemSlots[m_Selection.Y, m_Selection.X].IsBorderSelected = true;

                    m_InventoryHud.SelectedSlot = null;
                }
                else if ( -1 == m_Selection.Y )
                {
                    m_InventoryHud.SelectedSlot = m_Selection.X;
                }
            }
        }
    }
}
