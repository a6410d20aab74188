/*
 * Shows a popup with saved deaths and wins and a grid of item slots, one per inventory item type.
 * It registers with the screen manager's inactive screens and is marked to be preserved on
 * removal. The constructor builds the panel, titles and slots, pairing each slot with a pooled
 * item instance of that type. Each frame, OnUpdate rewrites the stats text from the saved state
 * and shows an icon only for discovered items. Escape or Start closes the popup, and transition
 * progress fades the panel and the stats title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class StatsPopup : GameObject
    {
        GameScreenComponent m_Screen;
        Sprite m_Panel;
        Text m_StatsTitle;
        Text m_StatsText;
        Text m_ItemsTitle;

        List<ItemSlotUi> m_ItemSlots;

        SavedStateComponent m_SavedState;

        /// <summary>
        /// Parallel to m_ItemSlots: the instance at index j backs slot j.
        /// </summary>
        List<Item> m_ItemInstances = new List<Item>();

        public StatsPopup(ScreenManager screenManager)
            : base("StatsPopup")
        {
            screenManager.InactiveScreens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.08f;
            m_Screen.TransitionOffTime = 0.08f;
            m_Screen.PreserveOnRemoval = true;
            m_Screen.OnTransitionChanged = OnTransitionChanged;
            AddComponent(m_Screen);

            // Command bindings.
            this.AddComponent(new InputHandlerComponent(HandleInput));

            // Update each frame.
            this.AddComponent(new UpdateableComponent(OnUpdate));

            // Setup panel components.

            Vector2 p1 = new Vector2(69f, 84f);
            // The panel size is the gap between these points divided by 1024 and 768: (886/1024,
            // 600/768) ≈ (0.865, 0.781).
            Vector2 p2 = new Vector2(955f, 684f);

            m_Panel = new Sprite(this);
            m_Panel.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
            m_Panel.C.Alpha = 0.995f;
            m_Panel.C.GroupId = 0;
            m_Panel.C.Position = new Vector2(0.5f, 0.5f);
            m_Panel.C.Size = new Vector2((p2.X - p1.X) / 1024f, (p2.Y - p1.Y) / 768f);
            // A black texture stretched to the panel size; its 0.995 alpha is replaced by
            // OnTransitionChanged.
            m_Panel.C.Texture = this.Content.Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");

            m_StatsTitle = new Text(this);
            m_StatsTitle.C.Color = Color.White;
            m_StatsTitle.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
            m_StatsTitle.C.Font = this.GetContentManager().Load<SpriteFont>("Content/Fonts/HudFont");
            m_StatsTitle.C.GroupId = 0;
            m_StatsTitle.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_StatsTitle.C.IsShadowed = false;
            m_StatsTitle.C.Position = new Vector2(0.16796875f, 0.18415178f);
            m_StatsTitle.C.Size = 0.046666667f;
            m_StatsTitle.C.TextBuilder.Append("Stats");

            m_ItemsTitle = new Text(this);
            m_ItemsTitle.C.Color = Color.White;
            m_ItemsTitle.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
            m_ItemsTitle.C.Font = this.GetContentManager().Load<SpriteFont>("Content/Fonts/HudFont");
            m_ItemsTitle.C.GroupId = 0;
            m_ItemsTitle.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_ItemsTitle.C.IsShadowed = false;
            m_ItemsTitle.C.Position = new Vector2(0.5416667f, 0.18415178f);
            m_ItemsTitle.C.Size = 0.046666667f;
            m_ItemsTitle.C.TextBuilder.Append("Items Found");

            m_StatsText = new Text(this);
            m_StatsText.C.Color = Color.White;
            m_StatsText.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
            m_StatsText.C.Font = this.GetContentManager().Load<SpriteFont>("Content/Fonts/HudFontSmall");
            m_StatsText.C.GroupId = 0;
            m_StatsText.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_StatsText.C.IsShadowed = false;
            m_StatsText.C.Position = new Vector2(0.16796875f, 0.29799107f);
            m_StatsText.C.Size = 0.031111112f;
            // This initial text is overwritten on every OnUpdate with the saved counts.
            m_StatsText.C.TextBuilder.Append("Deaths:  47\n\nWins:  38");

            m_ItemSlots = new List<ItemSlotUi>(Inventory.ItemTypes.Count);

            Vector2 slotStart = new Vector2(475f, 235f);

            for (int j = 0; j < Inventory.ItemTypes.Count; j++)
            {
                m_ItemSlots.Add(new ItemSlotUi(this));

                m_ItemSlots[j].Icon = ObjectPool.Take<ItemIconUi>();

                var item = ObjectPool.Take(Inventory.ItemTypes[j]) as Item;
                // Nulls the quantity and equipped flag on this display-only instance before the
                // icon copies from it.
                item.Quantity = null;
                item.IsEquipped = null;

                m_ItemInstances.Add(item);

                m_ItemSlots[j].Icon.SetFrom(item);
                
                // Ten slots per row at 65-unit spacing; index 12 gives column 2, row 1, an offset
                // of (130, 65) from slotStart.
                int x = j % 10;
                int y = j / 10;

                m_ItemSlots[j].Position = slotStart + new Vector2(x * 65, y * 65);
            }

            // Looked up after setup; OnUpdate dereferences it every frame.
            m_SavedState = this.SavedState();
        }

        private void OnUpdate(GameTime gameTime)
        {
            m_StatsText.C.TextBuilder.Length = 0;
            m_StatsText.C.TextBuilder.Append("Deaths:  ");
            m_StatsText.C.TextBuilder.Concat(m_SavedState.Deaths);
            m_StatsText.C.TextBuilder.Append("\n\nWins:  ");
            m_StatsText.C.TextBuilder.Concat(m_SavedState.Wins);

            for (int j = 0; j < m_ItemSlots.Count; j++)
            {
                // A discovered item gets a visible, refreshed icon and a selected background;
                // otherwise the icon is hidden and the background cleared.
                if (m_ItemInstances[j].IsDiscovered)
                {
                    m_ItemSlots[j].Icon.Visible = true;
                    m_ItemSlots[j].Icon.SetFrom(m_ItemInstances[j]);
                    m_ItemSlots[j].IsBackgroundSelected = true;
                }
                else
                {
                    m_ItemSlots[j].Icon.Visible = false;
                    m_ItemSlots[j].IsBackgroundSelected = false;
                }
            }
        }

        private void HandleInput(InputContext inputContext)
        {
            // Closes only when this popup is the top screen.
            if (!m_Screen.IsOnTop)
                return;

            if (inputContext.IsSinglePress(Keys.Escape) || inputContext.IsSinglePress(Buttons.Start))
            {
                this.SoundBank.Play("MenuClose");
                Game.ScreenManager.TransitionPopupOff(this);
            }
        }

        private void OnTransitionChanged(float transitionPosition)
        {
            // At full transition the panel reaches 0.9 alpha and the stats title 1; the other
            // texts are not faded.
            m_Panel.C.Alpha = transitionPosition * 0.9f;
            m_StatsTitle.C.Alpha = transitionPosition;
        }
    }
}
