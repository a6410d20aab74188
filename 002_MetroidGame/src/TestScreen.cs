/*
 * Builds a debug screen that adds itself to the screen manager, fades through the manager's fade
 * layer, and shows a centred "Test Screen N" title built from the test index. Escape moves on to a
 * new main menu screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// Debug screen opened at start-up instead of the main menu (DebugSettings.LoadTestScreen). It
    /// shows which test it is; Escape goes on to the main menu.
    /// </summary>
    public class TestScreen : GameObject
    {
        private GameScreenComponent m_Screen;

        public TestScreen(ScreenManager screenManager, int testIndex)
            : base("TestScreen")
        {
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
            AddComponent(m_Screen);
            AddComponent(new InputHandlerComponent(HandleInput));

            Text title = new Text(this);
            title.C.Color = Color.White;
            title.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
            title.C.HorizontalAlignment = TextHorizontalAlignment.Center;
            title.C.Position = new Vector2(0.5f, 0.45f);
            title.C.Size = 0.05f;
            title.C.TextBuilder.Append("Test Screen ");
            // Concat appends the integer to the StringBuilder directly.
            title.C.TextBuilder.Concat(testIndex);
        }

        private void HandleInput(InputContext inputContext)
        {
            // Escape is ignored unless this is the top screen, so a screen covering it never
            // triggers the transition.
            if (m_Screen.IsOnTop && inputContext.IsSinglePress(Keys.Escape))
                Game.ScreenManager.TransitionTo(new MainMenuScreen(Game.ScreenManager));
        }
    }
}
