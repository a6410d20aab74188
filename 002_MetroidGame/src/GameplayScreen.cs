/*
 * Runs the main play screen. The constructor registers the screen with the screen manager and
 * builds a scene root. It moves the player and world under that root, then adds the light,
 * cameras, HUDs, music and pause popup, and starts the intro sequence. Each frame, OnUpdate turns
 * input, physics, sprite animation and scene updates on or off from the game state's shared
 * IsPaused flag. It also reddens the background in proportion to the health lost since the last
 * frame. HandleInput opens the pause popup on a chosen tab and, when debug commands are enabled,
 * handles room reload, tileset generation, camera swapping, frame stepping and health edits.
 * Step-based coroutines drive the intro message, short timed pauses and the item pickup flash.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework.Media;
namespace MetroidGame
{
    public class GameplayScreen : GameObject
    {
        #region Declarations
        
        GameObject m_SceneRoot;
        Coroutine c_DoNewGameSequence;
        public Coroutine c_DoItemPickupFlash;
        DirectionalSpriteLight m_Light;
        GameplayCamera m_Camera;
        FreeCamera m_FreeCamera;
        GameScreenComponent m_Screen;
        Player m_Player;
        GameStateComponent m_GameState;
        TilesetGenerator m_TilesetGenerator;
        World m_World;

        // Player damage redout values.
        int m_LastHealth;
        float m_ScreenRedoutAmount;
        
        // Short pause logic.
        Coroutine c_DoShortPauseInternal;
        float m_PauseTime;

        // Pause popup.
        PausePopup m_PausePopup;

        InputHandlerComponent m_InputHandler;

        #endregion

        #region Initialization


        public GameplayScreen(ScreenManager screenManager)
            : base("GameplayScreen")
        {
            // Joins the manager's active Screens list straight away, whereas StatsPopup adds
            // itself to InactiveScreens.
            screenManager.Screens.Add(this);

            // Create our screen logic.
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.4f;
            m_Screen.TransitionOffTime = 0.4f;
            // Transition progress is forwarded to the screen manager's fade layer, over the 0.4
            // second on and off times.
            m_Screen.OnTransitionChanged = Game.ScreenManager.FadeLayer.OnTransitionChanged;
            this.AddComponent(m_Screen);

            // Command bindings.
            m_InputHandler = new InputHandlerComponent(HandleInput);
            this.AddComponent(m_InputHandler);

            // Update each frame.
            this.AddComponent(new UpdateableComponent(OnUpdate));

            // Discover some high-level objects that we will need.
            m_GameState = this.Nearest<GameStateComponent>();
            // The game state must be found from this object at construction, or this dereference
            // throws.
            m_World = m_GameState.World;

            // Create scene root object to aggregate all moving actors.
            m_SceneRoot = new GameObject("SceneRoot", this);
            // OnUpdate finds this component on the scene root and flips IsActive with the pause
            // flag.
            m_SceneRoot.Add(new UpdateableComponent());

            // Instantiate the player.
            m_Player = m_GameState.Player;
            // The player and world are detached from their current parents and re-added under the
            // scene root, so they sit below the updater that pausing switches off.
            m_Player.Remove();
            m_SceneRoot.Add(m_Player);

            // Instantiate the world.
            m_World.Remove();
            m_SceneRoot.Add(m_World);

            // Seeds the baseline that OnUpdate subtracts the current health from to detect damage.
            m_LastHealth = m_GameState.Health;

            // The tileset generator exists only with debug commands on; F6 in HandleInput uses it
            // and is reached only behind the same flag.
            if (DebugSettings.DebugCommandsEnabled)
            {
                // Create the tileset generator for use at runtime.
                m_TilesetGenerator = new TilesetGenerator(m_SceneRoot);
                m_TilesetGenerator.AssembleTileset();
            }

            // Play the background music.
            var backgroundSong = this.Content.Load<Song>("Content/Audio/Music1");
            MediaPlayer.Play(backgroundSong);
            // The background song loops for as long as this screen plays it.
            MediaPlayer.IsRepeating = true;

            // Set the lighting.
            m_Light = new DirectionalSpriteLight(m_SceneRoot);
            m_Light.C.Color = new Vector4(1f, 1f, 1f, 0.4f);
            m_Light.C.Direction = new Vector3(-0.6f, 0.6f, 0.8f);
            m_Light.C.Direction.Normalize();
            m_Light.C.Ambient = new Vector4(1f, 1f, 1f, 0f);
            m_Light.C.Visible = true;
            // The light component is shared through the game state so other objects can read it.
            m_GameState.DirectionalLight = m_Light.C;

            // Set up the camera.
            m_Camera = new GameplayCamera(m_SceneRoot);
            m_Camera.Player = m_Player;
            m_Camera.World = m_World;
            m_Camera.ScrollingMode = ScrollingType.Horizontal;
            // This camera becomes the active 2D camera; F7 swaps it with the free camera and back.
            Game.RenderManager.Camera2d = m_Camera.CameraComponent;
            m_GameState.Camera = m_Camera;

            // Set up the free camera.
            m_FreeCamera = new FreeCamera(m_SceneRoot);

            // Create health display.
            var healthDisplay = new HealthHud(m_SceneRoot);

            // Create message displays.
            m_GameState.LowMessageDisplay = new LargeMessageHud(m_SceneRoot);
            m_GameState.MidMessageDisplay = new LargeMessageHud(m_SceneRoot);
            // Only the mid display is moved to (0.5, 0.5); the low display keeps its default
            // position.
            m_GameState.MidMessageDisplay.Position = new Vector2(0.5f, 0.5f);

            m_GameState.InventoryHud = new InventoryHud(m_SceneRoot);

            // Create mini map display.
            var automap = new AutomapHud(m_SceneRoot);
            automap.Camera = m_Camera;

            // Create debug HUD.
            if (DebugSettings.DebugHudEnabled)
            {
                var debugHud = new DebugInfoHud(m_SceneRoot);
            }

            // Instantiate the pause popup.
            m_PausePopup = new PausePopup(Game.ScreenManager);

            // Start the game sequence.
            c_DoNewGameSequence.StartOnNextFrame();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Stores the duration before starting, because DoShortPauseInternal reads m_PauseTime at
        /// its first step.
        /// </summary>
        public void DoShortPause(float seconds)
        {
            m_PauseTime = seconds;
            c_DoShortPauseInternal.Start();
        }

        #endregion

        #region Logic

        /// <summary>
        /// Frame logic, handling pausing and the damage redout.
        /// </summary>
        private void OnUpdate(GameTime gameTime)
        {
            var totalSeconds = gameTime.TotalGameTime.TotalSeconds;
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Losing window focus opens the options tab; the IsPaused check keeps this from firing
            // again on every frame while unfocused.
            if (!Game.IsActive && !m_GameState.IsPaused)
                Pause(PausePopup.Tab.Options);

            // These gates are recomputed every frame from IsPaused, so Pause and
            // DoShortPauseInternal control all of them just by setting that flag.
            m_InputHandler.IsActive = !m_GameState.IsPaused;
            m_GameState.PhysicsSpace.IsEnabled = !m_GameState.IsPaused;
            Game.RenderManager.PauseSpriteAnimations = m_GameState.IsPaused;

            m_SceneRoot.Find<UpdateableComponent>().IsActive = !m_GameState.IsPaused;

            // While paused, the redout neither grows nor fades and m_LastHealth is not refreshed,
            // so damage taken during a pause shows on the first unpaused frame.
            if (m_GameState.IsPaused)
                return;

            // Redden the screen if the player loses health.

            int damage = m_LastHealth - m_GameState.Health;

            if (damage > 0)
            {
                // Scale the redout to the relative hit of this damage, assuming an instant 100% deplete as our max.

                float relativeDamage = (float)damage / m_GameState.HealthMax;

                // Example: with HealthMax 200, a 10-point hit gives 10/200 = 0.05, times 5 = 0.25
                // added; any hit of a tenth of the maximum or more reaches the 0.5 cap.
                m_ScreenRedoutAmount += relativeDamage * 5;

                SoundBank.Play("PlayerDamage");
            }

            // Decays by one third per second, then clamps to [0, 0.5]; from the cap it clears in
            // 1.5 seconds. Clamping after the decay also keeps the value from going negative.
            m_ScreenRedoutAmount -= elapsedTime / 3f;
            m_ScreenRedoutAmount = MathHelper.Clamp(m_ScreenRedoutAmount, 0f, 0.5f);
            // Dark red scaled by the amount with full alpha; an amount of 0 gives black.
            var backgroundColor = Color.DarkRed.ToVector3() * m_ScreenRedoutAmount;
            RenderTargets.BackgroundColor = new Color(backgroundColor.X, backgroundColor.Y, backgroundColor.Z, 1f);

            // Any transition state other than fully on forces black, overriding the redout.
            if (m_Screen.TransitionState != ScreenTransitionState.On)
                RenderTargets.BackgroundColor = Color.Black;

            m_LastHealth = m_GameState.Health;
        }

        private void HandleInput(InputContext inputContext)
        {
            // Input is ignored while another screen is on top or while this one is still
            // transitioning in.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1f)
                return;

            #region Regular game controls.    

            if (inputContext.IsSinglePress(Keys.Escape) || inputContext.IsSinglePress(Buttons.Start))
                Pause(PausePopup.Tab.Options);

            if (inputContext.IsSinglePress(Keys.I))
                Pause(PausePopup.Tab.Inventory);

            if (inputContext.IsSinglePress(Keys.M))
                Pause(PausePopup.Tab.Map);

            if (inputContext.IsSinglePress(Keys.O))
                Pause(PausePopup.Tab.Options);

            #endregion

            #region Debugging commands.    

            // Every command below this point is available only with debug commands enabled.
            if (!DebugSettings.DebugCommandsEnabled)
                return;

            if (inputContext.IsSinglePress(Keys.F5))
            {
                // Load the map definitions first.  Then reload only the room the player is currently in, since any other room can technically be out of date and cause a crash if it does not match the tileset bounds.

                MapDatabase.CopyLastestDefinitions();
                MapDatabase.LoadOrReload();

                // The room to reload is picked from the gameplay camera's centre pixel, not from
                // the player position.
                var currentRoom = m_World.GetRoomFromPixel(m_Camera.CameraComponent.Center);
                WorldBuilder.ReloadRoom(currentRoom);
            }

            if (inputContext.IsSinglePress(Keys.F6))
                m_TilesetGenerator.Generate();

            if (inputContext.IsSinglePress(Keys.F7))
            {
                // F7 toggles between the cameras; switching to the free camera copies the top-left
                // corner so the view starts where gameplay left off.
                if (Game.RenderManager.Camera2d == m_Camera.CameraComponent)
                {
                    Game.RenderManager.Camera2d = m_FreeCamera.CameraComponent;
                    m_FreeCamera.CameraComponent.TopLeft = m_Camera.CameraComponent.TopLeft;
                }
                else
                    Game.RenderManager.Camera2d = m_Camera.CameraComponent;
            }

            // The first F9 press suspends the game; later presses while suspended queue one
            // single-frame step each. F10 resumes.
            if (inputContext.IsSinglePress(Keys.F9))
            {
                if (!Game.IsSuspended)
                    Game.IsSuspended = true;
                else
                    Game.SingleFrameStepQueued = true;
            }

            if (inputContext.IsSinglePress(Keys.F10))
                Game.IsSuspended = false;

            // The health hotkeys read the input manager's global context rather than the context
            // passed in, adding or removing 5 per press.
            if (Game.InputManager.Context.IsSinglePress(Keys.OemPlus))
                this.GameState().AddHealth(5);

            if (Game.InputManager.Context.IsSinglePress(Keys.OemMinus))
                this.GameState().RemoveHealth(5);

            #endregion
        }

        /// <summary>
        /// Step 0 waits one second, step 1 shows the goal message and waits one frame, and any
        /// later step stops the sequence.
        /// </summary>
        private Command DoNewGameSequence(int step)
        {
            switch (step)
            {
                case 0:
                    return Command.WaitSeconds(1f);
                case 1:
                    m_GameState.MidMessageDisplay.DisplayMessage("Goal: Escape");
                    return Command.WaitFrames(1);
            }

            return Command.Stop();
        }
        #endregion

        /// <summary>
        /// Step 0 raises the shared pause flag and waits m_PauseTime seconds; the following step
        /// clears the flag and stops.
        /// </summary>
        private Command DoShortPauseInternal(int step)
        {
            switch (step)
            {
                case 0:
                    m_GameState.IsPaused = true;
                    return Command.WaitSeconds(m_PauseTime);

                default:
                    m_GameState.IsPaused = false;
                    return Command.Stop();
            }
        }

        /// <summary>
        /// Alternates a gray and a black background every four frames, giving two gray flashes over
        /// 16 frames and ending on black. The coroutine field is public so code outside this class
        /// can trigger it.
        /// </summary>
        private Command DoItemPickupFlash(int step)
        {
            switch (step)
            {
                case 0:
                    RenderTargets.BackgroundColor = Color.Gray;
                    return Command.WaitFrames(4);
                case 1:
                    RenderTargets.BackgroundColor = Color.Black; 
                    return Command.WaitFrames(4);
                case 2:
                    RenderTargets.BackgroundColor = Color.Gray;
                    return Command.WaitFrames(4);
                case 3:
                    RenderTargets.BackgroundColor = Color.Black;
                    return Command.WaitFrames(4);
            }

            return Command.Stop();
        }

        /// <summary>
        /// The tab is set before the popup transitions on, so the popup opens already showing the
        /// requested tab.
        /// </summary>
        private void Pause(PausePopup.Tab tab)
        {
            this.SoundBank.Play("MenuOpen");

            m_GameState.IsPaused = true;
            m_PausePopup.SetTab(tab);
            Game.ScreenManager.TransitionPopupOn(m_PausePopup);
        }
    }
}
