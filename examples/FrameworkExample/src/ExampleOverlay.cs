/*
 * Builds all of the overlay's parts in the constructor and wires them through lambdas to the two
 * public fields, the safe-area visibility and a status text owned by the caller. Each frame,
 * HandleInput moves the debug dot to the mouse, switches between the two menus on Tab, and reports
 * held left clicks. Save writes its file only after the storage manager has a device. The settings
 * menu starts active and the effects grid starts hidden, which matches m_EffectsActive being
 * false.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace FrameworkExample
{
    /// <summary>
    /// The example's 2D side, shown once the prompt is answered: a settings list (blur radius,
    /// title-safe overlay, save to storage) and a grid of post effects, Tab switching between
    /// them; a crosshair that fades in; a debug dot following the mouse; an event timer; and an
    /// avatar (the stand-in draws nothing).
    /// </summary>
    public class ExampleOverlay : GameObject
    {
        /// <summary>0 none, 1 wiggle, 2 blur, 3 drop shadow.</summary>
        public int PostEffect;
        /// <summary>
        /// The starting value is copied into the blur menu item, which keeps it between 1 and 8 and
        /// writes changes back here.
        /// </summary>
        public int BlurRadius = 4;

        private Text m_Status;
        private ListMenu m_Settings;
        private GridMenu m_Effects;
        private bool m_EffectsActive;
        private DebugDot m_Dot;
        private TitleSafeOverlay m_SafeArea;
        /// <summary>
        /// Created hidden and attached to the safe-area root, so the title-safe overlay shows only
        /// when the Safe area item turns it on.
        /// </summary>
        private RenderableComponent m_SafeAreaVisibility = new RenderableComponent { Visible = false };

        public ExampleOverlay(GameObject parent, Text status)
            : base("ExampleOverlay", parent)
        {
            m_Status = status;
            // Sets a camera of 800 x 480 world pixels, which the dot's mouse mapping relies on.
            Game.RenderManager.Camera2d = new Camera2dComponent { Size = new Vector2(800, 480) };

            m_Settings = new ListMenu(this) { Position = new Vector2(0.25f, 0.55f) };
            var blur = new SimpleIntMenuItem(m_Settings, "Blur radius: ") { MinValue = 1, MaxValue = 8, Value = BlurRadius };
            blur.OnChanged = value => BlurRadius = value;
            var safeArea = new SimpleBoolMenuItem(m_Settings, "Safe area: ");
            safeArea.OnChanged = value => m_SafeAreaVisibility.Visible = value;
            new SimpleMenuItem(m_Settings, "Save", Save);
            m_Settings.SelectFirstItem();
            m_Settings.TransitionOn();

            // A 2 x 2 grid holds the four effects in the order given by the PostEffect doc
            // comment.
            m_Effects = new GridMenu(this) { RowSize = 2, RowCount = 2, Position = new Vector2(0.7f, 0.8f), Size = new Vector2(0.5f, 0.15f) };
            string[] effects = { "No effect", "Wiggle", "Blur", "Drop shadow" };
            for (int i = 0; i < effects.Length; i++)
            {
                // Each closure needs its own copy; capturing i would leave all four items setting
                // the loop's final value, 4.
                int effectIndex = i;
                new SimpleMenuItem(m_Effects, effects[i], () => PostEffect = effectIndex);
            }
            m_Effects.UpdateLayout();
            m_Effects.SelectFirstItem();
            m_Effects.Hide();

            var safeAreaRoot = new GameObject("SafeArea", this);
            // The visibility component is added before the overlay is created beneath the root.
            safeAreaRoot.AddComponent(m_SafeAreaVisibility);
            m_SafeArea = new TitleSafeOverlay(safeAreaRoot);

            var crosshair = new Crosshair(this);
            var fadeIn = new PropertyAnimation<SpriteComponent, float>(this,
                new SpriteAlphaSetter(crosshair.Find<SpriteComponent>()), new FloatInterpolator(0f, 1f, InterpolationType.Decelerating), 2f);
            fadeIn.Start();

            m_Dot = new DebugDot(this) { Tint = new Vector4(1f, 0.3f, 0.3f, 1f) };
            AddComponent(new InputHandlerComponent(HandleInput));

            var timer = new EventTimer(this);
            // The status changes once, three seconds after the timer starts.
            timer.At(3f, () => SetStatus("Event timer: three seconds"));
            timer.Start();

            var avatar = new GameObject("Avatar", this);
            var avatarComponent = new AvatarComponent();
            avatar.AddComponent(avatarComponent);
            avatarComponent.GetFromGamer();
        }

        private void HandleInput(InputContext inputContext)
        {
            // Camera2d is 800 x 480 world pixels over the window, so the dot sits under the mouse.
            Vector2 mouse = new Vector2(inputContext.CurrentMouseState.X, inputContext.CurrentMouseState.Y);
            // Dividing screen pixels by WorldToScreen and adding the camera's top-left gives world
            // pixels; with a WorldToScreen of 2, mouse x 400 maps to 200 plus TopLeft.X.
            m_Dot.Position = mouse / Game.RenderManager.Camera2d.WorldToScreen + Game.RenderManager.Camera2d.TopLeft;
            // Tab moves between the settings and the effects.
            if (inputContext.IsSinglePress(Microsoft.Xna.Framework.Input.Keys.Tab))
            {
                // After the flip, the menu that was active transitions off and the other
                // transitions on.
                m_EffectsActive = !m_EffectsActive;
                (m_EffectsActive ? (Menu)m_Settings : m_Effects).TransitionOff();
                (m_EffectsActive ? (Menu)m_Effects : m_Settings).TransitionOn();
            }
            // IsDown is true every frame the button is held, so the status is rewritten
            // continuously.
            if (inputContext.IsDown(MouseButton.Left))
                SetStatus("Mouse button at " + (int)mouse.X + ", " + (int)mouse.Y);
        }

        private void Save()
        {
            // The write runs in the callback once a device is chosen, and it overwrites
            // Example.txt each time.
            Game.StorageManager.SelectDeviceThenCall(() =>
            {
                var container = Game.StorageManager.GetStorageContainer();
                string file = Path.Combine(container.Folder, "Example.txt");
                File.WriteAllText(file, "Saved by the framework example.");
                SetStatus("Saved " + file);
            });
        }

        private void SetStatus(string text)
        {
            m_Status.C.TextBuilder.Length = 0;
            m_Status.C.TextBuilder.Append(text);
        }
    }
}
