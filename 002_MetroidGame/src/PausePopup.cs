/*
 * Shows a pause popup with inventory, map and options tabs over the game. The constructor
 * registers it among the screen manager's inactive screens and attaches a transition component, an
 * input handler and a per-frame update. The panel and tab strip fade with the transition. Each
 * frame, OnUpdate enables input only once this screen is on top and far enough through its
 * transition. HandleInput then switches tabs through SetTab or closes through Close, which clears
 * the pause flag.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MetroidGame
{
    public class PausePopup : GameObject
    {
        #region Constructor

        public PausePopup(ScreenManager screenManager) : base("PausePopup")
        {
            screenManager.InactiveScreens.Add(this);

            //screen & transition component
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.08f;
            m_Screen.TransitionOffTime = 0.08f;
            m_Screen.PreserveOnRemoval = true;
            // Transition progress drives the fade in OnTransitionChanged.
            m_Screen.OnTransitionChanged = OnTransitionChanged;
            AddComponent(m_Screen);

            //input component
            var inputComponent = new InputHandlerComponent(HandleInput);
            AddComponent(inputComponent);

            //updateable component
            var updateComponent = new UpdateableComponent(OnUpdate);
            AddComponent(updateComponent);

            //background
            m_Panel = new Sprite(this);
            m_Panel.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_Panel.C.GroupId = 0;
            m_Panel.C.Position = new Vector2(146, 246);
            m_Panel.C.Size = new Vector2(1215, 479);
            m_Panel.C.Texture = Content.Load<Texture2D>(@"Content/Textures/PausePopupPanel");
            // The UI sheet is loaded once; each tab shows its own named region of it on the tab
            // strip.
            m_UiSheet = Content.Load<SpriteSheet>(@"Content/SpriteSheets/UiElements");

            //tabs
            m_Tabs = new Sprite(this);
            m_Tabs.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_Tabs.C.GroupId = 0;
            m_Tabs.C.Position = new Vector2(146, 203);
            m_Tabs.C.Size = new Vector2(464, 45);
            m_Tabs.C.Texture = m_UiSheet.Texture;
            // The strip starts on the inventory image, matching the default of m_CurrentTab.
            m_Tabs.C.SourceRectangle = m_UiSheet.SourceRectangle("PauseTabsInventory");

            //tab hints
            m_TabHintInventory = new Text(this);
            m_TabHintInventory.C.Color = new Color(104, 104, 104, 1);
            m_TabHintInventory.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_TabHintInventory.C.Font = Content.Load<SpriteFont>(@"Content/Fonts/SmallFont");
            m_TabHintInventory.C.GroupId = 0;
            m_TabHintInventory.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            // Hint letters are centred over each tab at x offsets 152, 297 and 453 from the
            // strip's left edge, 2 pixels down.
            m_TabHintInventory.C.Position = m_Tabs.C.Position + new Vector2(152, 2);
            m_TabHintInventory.C.Size = 16.0f;
            m_TabHintInventory.C.TextBuilder.Append(@"I");

            m_TabHintMap = new Text(this);
            // The map and options hints reuse the inventory hint's color and font.
            m_TabHintMap.C.Color = m_TabHintInventory.C.Color;
            m_TabHintMap.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_TabHintMap.C.Font = m_TabHintInventory.C.Font;
            m_TabHintMap.C.GroupId = 0;
            m_TabHintMap.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_TabHintMap.C.Position = m_Tabs.C.Position + new Vector2(297, 2);
            m_TabHintMap.C.Size = 16.0f;
            m_TabHintMap.C.TextBuilder.Append(@"M");

            m_TabHintOptions = new Text(this);
            m_TabHintOptions.C.Color = m_TabHintInventory.C.Color;
            m_TabHintOptions.C.CoordinateSystem = CoordinateSystem2d.ScreenAlignedWorldPixel;
            m_TabHintOptions.C.Font = m_TabHintInventory.C.Font;
            m_TabHintOptions.C.GroupId = 0;
            m_TabHintOptions.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_TabHintOptions.C.Position = m_Tabs.C.Position + new Vector2(453, 2);
            m_TabHintOptions.C.Size = 16.0f;
            m_TabHintOptions.C.TextBuilder.Append(@"O");

            //inventory
            m_InventoryTabUi = new InventoryTabUi(this);
            // Inventory contents are anchored to the panel's top-left corner.
            m_InventoryTabUi.TopLeft = m_Panel.C.Position;

            //options
            m_OptionsTabUi = new OptionsTabUi(this);

            //map
            m_MapTabUi = new MapTabUi(this);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Plays the close sound, starts the off transition, hides all three tab views and clears
        /// IsPaused on the nearest game state component. m_CurrentTab is left unchanged.
        /// </summary>
        public void Close()
        {
            SoundBank.Play(@"MenuClose");
            Game.ScreenManager.TransitionPopupOff(this);
            m_InventoryTabUi.IsVisible = false;
            m_OptionsTabUi.IsVisible = false;
            m_MapTabUi.IsVisible = false;
            Nearest<GameStateComponent>().IsPaused = false;
        }

        /// <summary>
        /// Makes exactly one tab view visible and sets the matching strip image. The move sound
        /// plays even when tab is already current. A value outside the three members changes no
        /// visibility but is still stored.
        /// </summary>
        public void SetTab(Tab tab)
        {
            SoundBank.Play(@"MenuMove");

            switch (tab)
            {
                case Tab.Inventory:
                    m_Tabs.C.SourceRectangle = m_UiSheet.SourceRectangle("PauseTabsInventory");
                    m_InventoryTabUi.IsVisible = true;
                    m_OptionsTabUi.IsVisible = false;
                    m_MapTabUi.IsVisible = false;
                    break;

                case Tab.Map:
                    m_Tabs.C.SourceRectangle = m_UiSheet.SourceRectangle("PauseTabsMap");
                    m_InventoryTabUi.IsVisible = false;
                    m_OptionsTabUi.IsVisible = false;
                    m_MapTabUi.IsVisible = true;
                    break;

                case Tab.Options:
                    m_Tabs.C.SourceRectangle = m_UiSheet.SourceRectangle("PauseTabsOptions");
                    m_InventoryTabUi.IsVisible = false;
                    m_OptionsTabUi.IsVisible = true;
                    m_MapTabUi.IsVisible = false;
                    break;
            }

            m_CurrentTab = tab;
        }

        #endregion

        #region Private methods

        private void OnUpdate(GameTime gameTime)
        {
            //pause music if not active
            if (Game.IsActive)
            {
                // Music follows window focus every frame: it pauses while the game is inactive and
                // resumes when the game is active.
                MediaPlayer.Resume();
            }
            else
            {
                MediaPlayer.Pause();
            }

            //input handling is only allowed on the top-most screen in the stack
            if (!m_Screen.IsOnTop ||
                (m_Screen.TransitionState == ScreenTransitionState.On && m_Screen.TransitionPosition < 0.5f) ||
                (m_Screen.TransitionState != ScreenTransitionState.On && m_Screen.TransitionPosition < 1.0f))
            {
                // While transitioning on, input opens at position 0.5; in any other state it needs
                // 1.0. For example, at 0.7 input is on while coming on and off otherwise.
                Find<InputHandlerComponent>().IsActive = false;
            }
            else
            {
                Find<InputHandlerComponent>().IsActive = true;
            }
        }

        private void HandleInput(InputContext inputContext)
        {
            // Checked again here, since OnUpdate runs separately and the stack can change between
            // the two.
            if (!m_Screen.IsOnTop)
            {
                return;
            }

            // Escape or Start returns after Close, so a tab key pressed in the same frame does not
            // show a tab again.
            if (inputContext.IsSinglePress(Keys.Escape) ||
                inputContext.IsSinglePress(Buttons.Start))
            {
                Close();
                return;
            }

            if (inputContext.IsSinglePress(Keys.I))
            {
                if (m_CurrentTab == Tab.Inventory)
                {
                    Close();
                }
                else
                {
                    SetTab(Tab.Inventory);
                }
            }

            //map tab
            if (inputContext.IsSinglePress(Keys.M))
            {
                if (m_CurrentTab == Tab.Map)
                {
                    Close();
                }
                else
                {
                    SetTab(Tab.Map);
                }
            }

            //options tab
            if (inputContext.IsSinglePress(Keys.O))
            {
                if (m_CurrentTab == Tab.Options)
                {
                    Close();
                    return;
                }
                else
                {
                    SetTab(Tab.Options);
                }
            }
        }

        private void OnTransitionChanged(float transitionPosition)
        {
            // Only the panel and tab strip fade; hint texts and tab views are not changed here.
            m_Panel.C.Alpha = m_Tabs.C.Alpha = transitionPosition;
        }

        #endregion

        #region Type definitions

        /// <summary>
        /// Inventory is the first member, so it is the default value of m_CurrentTab.
        /// </summary>
        public enum Tab
        {
            Inventory,
            Map,
            Options
        }

        #endregion

        #region Private data members

        private GameScreenComponent m_Screen;
        private Sprite m_Panel;
        private Sprite m_Tabs;
        private SpriteSheet m_UiSheet;
        private OptionsTabUi m_OptionsTabUi;
        private MapTabUi m_MapTabUi;
        private InventoryTabUi m_InventoryTabUi;
        /// <summary>
        /// Last tab passed to SetTab; HandleInput compares against it to decide between switching
        /// and closing.
        /// </summary>
        private Tab m_CurrentTab;
        private Text m_TabHintInventory;
        private Text m_TabHintMap;
        private Text m_TabHintOptions;
        #endregion
    }
}
