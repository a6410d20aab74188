/*
 * Arranges Menu items on a grid and drives selection from gamepad and keyboard. HandleInput passes
 * the held state of each direction to the Menu's repeat handlers, whose actions move SelectedIndex
 * by one item or one row. A, Space or Enter activate the selected item, and B or Escape raise
 * OnMenuBack. Update recomputes Enabled every tick, so input is ignored until every item reports
 * it has transitioned on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    public class GridMenu : Menu
    {
        /// <summary>
        /// Number of rows the Size area is split into; the column count is RowSize from Menu.
        /// </summary>
        public int RowCount = 5;

        public Action OnMenuBack;

        public Vector2 Position = new Vector2(0.5f, 0.5f);

        public Vector2 Size = new Vector2(0.7f, 0.7f);

        public GridMenu(GameObject parent) : base(parent)
        {
            base.AddComponent(new InputHandlerComponent(this.HandleInput));
            base.AddComponent(new UpdateableComponent(this.Update));
        }

        /// <summary>
        /// Items fill rows left to right, each centred in its cell. With Position 0.5, Size 0.7,
        /// RowSize 5 and RowCount 5, cells are 0.14 square and the first centre is at 0.22. Item 7
        /// (row 1, column 2) lands at (0.50, 0.36). Items beyond RowCount rows keep stepping
        /// downward past the Size area.
        /// </summary>
        public override void UpdateLayout()
        {
            Vector2 intervalSize = new Vector2(this.Size.X / this.RowSize, this.Size.Y / this.RowCount);
            Vector2 firstItemPos = this.Position - this.Size / 2f + intervalSize / 2f;
            for (int i = 0; i < this.ItemRoot.Children.Count; i++)
            {
                int rowNumber = i / this.RowSize;
                int colNumber = i % this.RowSize;
                MenuItem menuItem = this.ItemRoot.Children[i] as MenuItem;
                menuItem.Position = new Vector2(colNumber * intervalSize.X + firstItemPos.X, rowNumber * intervalSize.Y + firstItemPos.Y);
            }
        }

        private void HandleInput(InputContext inputContext)
        {
            if (!this.Enabled)
            {
                return;
            }

            // Each repeat handler receives the held state on every call, including false, together
            // with the current game time. Its CommandAction was set to a Menu select method in the
            // Menu constructor.
            bool nextRow = inputContext.IsDown(Buttons.LeftThumbstickDown, Game.PrimaryPlayer) ||
                           inputContext.IsDown(Buttons.DPadDown, Game.PrimaryPlayer) ||
                           inputContext.IsDown(Keys.S) ||
                           inputContext.IsDown(Keys.Down);
            m_NextRowRepeatHandler.UpdateInput(inputContext.CurrentGameTime, nextRow);

            bool previousRow = inputContext.IsDown(Buttons.LeftThumbstickUp, Game.PrimaryPlayer) ||
                               inputContext.IsDown(Buttons.DPadUp, Game.PrimaryPlayer) ||
                               inputContext.IsDown(Keys.W) ||
                               inputContext.IsDown(Keys.Up);
            m_PreviousRowRepeatHandler.UpdateInput(inputContext.CurrentGameTime, previousRow);

            bool nextItem = inputContext.IsDown(Buttons.LeftThumbstickRight, Game.PrimaryPlayer) ||
                            inputContext.IsDown(Buttons.DPadRight, Game.PrimaryPlayer) ||
                            inputContext.IsDown(Keys.D) ||
                            inputContext.IsDown(Keys.Right);
            m_NextItemRepeatHandler.UpdateInput(inputContext.CurrentGameTime, nextItem);

            bool previousItem = inputContext.IsDown(Buttons.LeftThumbstickLeft, Game.PrimaryPlayer) ||
                                inputContext.IsDown(Buttons.DPadLeft, Game.PrimaryPlayer) ||
                                inputContext.IsDown(Keys.A) ||
                                inputContext.IsDown(Keys.Left);
            m_PreviousItemRepeatHandler.UpdateInput(inputContext.CurrentGameTime, previousItem);

            // Activation goes through DoSelectedItemAction, which checks Enabled and the index
            // range again.
            if (inputContext.IsSinglePress(Buttons.A, Game.PrimaryPlayer) ||
                inputContext.IsSinglePress(Keys.Space) ||
                inputContext.IsSinglePress(Keys.Enter))
            {
                this.DoSelectedItemAction();
            }
            
            if (inputContext.IsSinglePress(Buttons.B, Game.PrimaryPlayer) ||
                inputContext.IsSinglePress(Keys.Escape))
            {
                // With no OnMenuBack assigned, the back input does nothing.
                if (this.OnMenuBack != null)
                {
                    this.OnMenuBack();
                }
            }
        }

        private void Update(GameTime gameTime)
        {
            this.UpdateMenuEnabledState();
        }
    }

}
