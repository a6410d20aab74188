/*
 * A pause-menu tab that holds a list menu with Resume, Options, Stats and Quit entries, all using
 * the same font and size. Setting IsVisible shows or hides the menu. Hiding also resets the
 * highlight to the first entry, so the menu reopens there. Resume closes the pause popup found at
 * construction. Options and Stats play a select sound and bring up the matching popup from the
 * game state. Quit closes the pause popup and then sets the player's health to 0.
 */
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
    public class OptionsTabUi : GameObject
    {
        private bool m_IsVisible;

        public bool IsVisible
        {
            get { return m_IsVisible; }
            set 
            {
                m_IsVisible = value;
                if ( m_IsVisible )
                {
                    m_OptionsMenu.Show();
                }
                else
                {
                    m_OptionsMenu.Hide();
                    // The selection resets to index 0 when hidden. UpdateItemSelectedStates then
                    // redraws the highlight to match the new index.
                    m_OptionsMenu.SelectedIndex = 0;
                    m_OptionsMenu.UpdateItemSelectedStates();
                }
            }
        }

        private ListMenu m_OptionsMenu;

        private PausePopup m_PausePopup;

        public OptionsTabUi(GameObject parent)
            : base("OptionsTabUi", parent)
        {
            m_OptionsMenu = new ListMenu(this);
            m_OptionsMenu.Position = new Vector2(0.5f, 0.5f);

            var font = GetContentManager().Load<SpriteFont>("Content/Fonts/HudFont");
            // A single font size is shared by every entry so the list stays uniform.
            const float optionsMenuFontSize = 0.031111112f;

            var resumeMenuItem = new SimpleMenuItem(
                m_OptionsMenu,
                "Resume",
                Resume_Click);

            resumeMenuItem.Font = font;
            resumeMenuItem.FontSize = optionsMenuFontSize;

            var optionsMenuItem = new SimpleMenuItem(
                m_OptionsMenu,
                "Options",
                Options_Click);

            optionsMenuItem.Font = font;
            optionsMenuItem.FontSize = optionsMenuFontSize;

            var statsMenuItem = new SimpleMenuItem(
                m_OptionsMenu,
                "Stats",
                Stats_Click);

            statsMenuItem.Font = font;
            statsMenuItem.FontSize = optionsMenuFontSize;

            var quitMenuItem = new SimpleMenuItem(
                m_OptionsMenu,
                "Quit",
                Quit_Click);

            quitMenuItem.Font = font;
            quitMenuItem.FontSize = optionsMenuFontSize;

            // The highlight states are set before the menu is first hidden, so they already match
            // index 0 when the menu is first shown.
            m_OptionsMenu.UpdateItemSelectedStates();
            // Every change of the highlighted entry plays the move sound.
            m_OptionsMenu.OnItemChanged = Menu_ItemChanged;
            m_OptionsMenu.Hide();

            // The pause popup is looked up once here, and Resume and Quit both use this reference.
            m_PausePopup = NearestObject<PausePopup>();

            Add(
                new UpdateableComponent(
                    OnUpdate));

            Add(
                new InputHandlerComponent(
                    HandleInput));
        }

        private void HandleInput(InputContext inputContext)
        {
        }

        private void OnUpdate(GameTime gameTime)
        {
        }

        private void Resume_Click()
        {
            m_PausePopup.Close();
        }

        private void Options_Click()
        {
            SoundBank.Play("MainMenuSelect");
            // The options popup is brought up on top while the pause popup stays in place.
            Game.ScreenManager.TransitionPopupOn(this.GameState().OptionsPopup);
        }

        private void Stats_Click()
        {
            SoundBank.Play("MainMenuSelect");
            Game.ScreenManager.TransitionPopupOn(this.GameState().StatsPopup);
        }

        private void Quit_Click()
        {
            m_PausePopup.Close();
            // Quit closes the pause popup first and then drops the health to 0.
            this.GameState().Health = 0;
        }

        private void Menu_ItemChanged()
        {
            SoundBank.Play("MenuMove");
        }
    }
}
