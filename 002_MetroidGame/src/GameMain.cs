/*
 * Sets up the game window and graphics device, then loads shared content and starts the first
 * screen. The constructor uses DebugSettings to pick the graphics profile, the largest back buffer
 * that fits the desktop, the frame timing and fullscreen, all before the device exists.
 * LoadContent then builds the root object and managers, registers the render stages, attaches the
 * game-state, save and audio components, and hands control to a screen. Update and Draw run the
 * framework's manager work before calling the base implementation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class GameMain : GameBase
    {
        #region FIELDS
        private FpsCounter m_FpsCounter;
        #endregion

        public GameMain()
            : base()
        {
            // Reach is the fallback profile; HiDef replaces it only when the default adapter
            // supports it and ForceToReach is off.
            GraphicsDeviceManager.GraphicsProfile = GraphicsProfile.Reach;
            if (GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.HiDef)
                && !DebugSettings.ForceToReach)
            {
                GraphicsDeviceManager.GraphicsProfile = GraphicsProfile.HiDef;
            }

            if (DebugSettings.ReduceTo30Fps)
                TargetElapsedTime = TimeSpan.FromSeconds(0.03266666666666666);


            // Picks the largest back buffer, 24 by 14 tiles of TileDisplayResolution pixels, that
            // fits the current display mode, trying 16 smaller on each pass. For example, at 64
            // the buffer is 1536x896, which is too wide for a 1280x720 desktop, so the next pass
            // tries 48 and gets 1152x672, which fits. The setting is lowered after each use, so
            // after the loop it holds 16 less than the size chosen.
            do
            {
                GraphicsDeviceManager.PreferredBackBufferWidth = DebugSettings.TileDisplayResolution *
                                                                     24;
                GraphicsDeviceManager.PreferredBackBufferHeight = DebugSettings.TileDisplayResolution *
                                                                      14;
                DebugSettings.TileDisplayResolution -= 16;
            } while (GraphicsDeviceManager.PreferredBackBufferWidth >
                     GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width ||
                     GraphicsDeviceManager.PreferredBackBufferHeight >
                     GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height);

            // When set, this replaces the size found by the loop above.
            if (DebugSettings.ReduceResolution)
            {
                GraphicsDeviceManager.PreferredBackBufferWidth = 89;
                GraphicsDeviceManager.PreferredBackBufferHeight = 50;
            }

            GraphicsDeviceManager.PreferredBackBufferFormat = SurfaceFormat.Color;
            GraphicsDeviceManager.PreferMultiSampling = false;
            GraphicsDeviceManager.PreferredDepthStencilFormat = DepthFormat.None;
            GraphicsDeviceManager.IsFullScreen = DebugSettings.FullScreen;

            // With a fixed time step, XNA calls Update at TargetElapsedTime, including the reduced
            // rate chosen above, and vsync paces presentation.
            IsFixedTimeStep = true;
            GraphicsDeviceManager.SynchronizeWithVerticalRetrace = true;

            InitializeGamerServices();
        }

        #region METHODS
        protected override void LoadContent()
        {
            // The root object and managers are created first because every later step adds to
            // RootGameObject, loads through its Content or uses the managers.
            InitializeRootObject();
            InitializeManagers();

            InputManager.StickToButtonCustomThreshold = 0.2f;

            RenderTargets.Initialize(GraphicsDevice);
            if (DebugSettings.DebugCommandsEnabled)
                RenderTargets.InitializeItemIconTargets(GraphicsDevice, RootGameObject.Content);

            RenderManager.Stages.Add(new TilesetGenerationStage(RenderManager));
            RenderManager.Stages.Add(new ItemIconGenerationStage(RenderManager));
            RenderManager.Stages.Add(new AutomapRenderStage(RenderManager));
            RenderManager.Stages.Add(new Scene2d(RenderManager));
            RenderManager.Stages.Add(new ScenePost(RenderManager));

            PrimaryPlayer = PlayerIndex.One;
            StorageManager.DefaultContainerName = "MetroidGame";
            GameStateComponent gameState = new GameStateComponent();
            RootGameObject.Add(gameState);

            // saved game state
            SavedStateComponent saveState = new SavedStateComponent();
            RootGameObject.Add(saveState);
            saveState.LoadData();

            SoundBankComponent soundBank = new SoundBankComponent(RootGameObject, "Content/Audio/Cues.xml");
            RootGameObject.AddComponent(soundBank);
            // These are static settings for positioned sound effects: a DopplerScale of 0 turns
            // off pitch shifting from motion, and a DistanceScale of 1000 spreads volume falloff
            // over larger distances.
            SoundEffect.DistanceScale = 1000f;
            SoundEffect.DopplerScale = 0f;

            SpriteBankComponent spriteBank = new SpriteBankComponent(RootGameObject, "Content/Materials/Sprites.xml");

            ItemIconUi.ItemIconsTexture = RootGameObject.Content.Load<Texture2D>("Content/SpriteSheets/ItemUiIcons");
            ItemIconUi.ReferenceSheet = RootGameObject.Content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups");

            // Set the pooling manager's content
            ObjectPool.ResourceRoot = RootGameObject;

            // create and configure the components we'll be using...
            gameState.StatsPopup = new StatsPopup(ScreenManager);
            gameState.OptionsPopup = new OptionsPopup(ScreenManager);

            if (DebugSettings.ShowFps)
                m_FpsCounter = new FpsCounter(RootGameObject);

            // Debug flags choose the first screen. It is either a test screen, or gameplay entered
            // directly through the main menu's start action without showing the menu, or the main
            // menu itself.
            if (DebugSettings.LoadTestScreen)
                ScreenManager.TransitionTo(new TestScreen(ScreenManager, 0));
            else if (DebugSettings.LoadGameplayScreen)
                new MainMenuScreen(ScreenManager).StartGame_Click();
            else
                ScreenManager.TransitionTo(new MainMenuScreen(ScreenManager));

            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            UpdateManagers(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            PerformDrawing(gameTime);
            base.Draw(gameTime);
        }
        #endregion
    }
}
