/*
 * Sets up a demo scene on the framework and runs it. LoadContent builds the whole scene once, and
 * SceneStage is added as the render stage. Update moves the camera on a circle and emits particles
 * every frame. SceneStage reads PostEffect and BlurRadius from the game on every draw. Those
 * values come from the ExampleOverlay, which exists only after a prompt callback has run
 * ClosePrompt; until then PostEffect is 0 and the tone-mapped image goes straight to the screen.
 * Program.Main runs the game and disposes of it when Run returns.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace FrameworkExample
{
    /// <summary>
    /// A small scene built the way a game builds one on the framework: a camera circling a floor,
    /// a crate, a swaying skinned bar, a line segment, a NURBS arch and a ring of instanced pillars lit by ambient, directional (with cascaded shadows)
    /// and point lights, under the sky cube, with sparks from a particle bank, through the HDR
    /// post-process, and a prompt popup that Enter (or A) closes.
    /// </summary>
    public class ExampleGame : GameBase
    {
        /// <summary>
        /// Its View, ViewInverse and Projection are all rewritten in every Update, so values set
        /// anywhere else are overwritten on the next frame.
        /// </summary>
        private CameraComponent m_Camera;
        /// <summary>
        /// Bank loaded from Particles.xml; Update looks its systems up by name, so the file must
        /// define one called "Puff".
        /// </summary>
        private ParticleBankComponent m_Particles;
        /// <summary>
        /// Shared with the overlay and rewritten by ClosePrompt, which empties the builder before
        /// appending the new status.
        /// </summary>
        private Text m_Status;
        private PromptPopup m_Prompt;
        /// <summary>
        /// Null until the prompt is answered; both properties below fall back to fixed values while
        /// it is null.
        /// </summary>
        private ExampleOverlay m_Overlay;

        /// <summary>The post effect the overlay's menu chose, 0 while it is not up.</summary>
        public int PostEffect { get { return m_Overlay == null ? 0 : m_Overlay.PostEffect; } }
        /// <summary>
        /// While there is no overlay this is 1; SceneStage only reads it when PostEffect is 2.
        /// </summary>
        public float BlurRadius { get { return m_Overlay == null ? 1 : m_Overlay.BlurRadius; } }
        /// <summary>
        /// Seconds accumulated from Dt since the game started; it is the only input to the camera's
        /// angle.
        /// </summary>
        private float m_Time;

        public ExampleGame()
        {
            // Shadows and the HiDef materials need the HiDef profile.
            GraphicsDeviceManager.GraphicsProfile = GraphicsProfile.HiDef;
        }

        protected override void LoadContent()
        {
            InitializeRootObject();
            InitializeManagers();
            // SceneStage creates its render targets at the current back buffer size and
            // initializes the HDR post-process with one of them, all in its constructor.
            RenderManager.Stages.Add(new SceneStage(RenderManager));
            PrimaryPlayer = PlayerIndex.One;

            // The scene is a screen, so the screen manager's fade layer fades in over it.
            var screen = new GameObject("ExampleScreen");
            ScreenManager.Screens.Add(screen);
            screen.AddComponent(new RenderableComponent());
            screen.AddComponent(new GameScreenComponent { OnTransitionChanged = ScreenManager.FadeLayer.OnTransitionChanged });

            // Materials are fetched by name through the indexer, so every name used below must
            // exist in Materials.xml.
            var materials = new MaterialSetComponent(RootGameObject, "ExampleContent/Materials.xml");
            Model cube = RootGameObject.Content.Load<Model>("GameFrameworkContent/Models/SkyCube");

            var camera = new GameObject("Camera", RootGameObject);
            m_Camera = new CameraComponent();
            camera.AddComponent(m_Camera);
            // The active camera is the game object that holds the CameraComponent, not the
            // component itself.
            RenderManager.ActiveCamera = camera;

            var lights = new GameObject("Lights", RootGameObject);
            lights.AddComponent(new AmbientLightComponent { Color = new Vector4(0.6f, 0.7f, 1f, 0.25f) });
            lights.AddComponent(new DirectionalLightComponent
            {
                Color = new Vector4(1f, 0.95f, 0.85f, 1f),
                Direction = Vector3.Normalize(new Vector3(0.5f, 1f, 0.3f)),
                ShadowsEnabled = true,
            });
            lights.AddComponent(new PointLightComponent { Color = new Vector4(1f, 0.5f, 0.1f, 1.5f), Position = new Vector3(0, 1, 0), Radius = 4f });
            RenderManager.ShadowManager.InitializeShadows(6f, 15f, 40f);

            // XNA matrices apply left to right: the scale comes first, then the translation, so
            // the offset itself is not scaled.
            AddModel("Floor", cube, materials["Floor"], Matrix.CreateScale(14f, 0.2f, 14f) * Matrix.CreateTranslation(0, -0.1f, 0));
            AddModel("Crate", cube, materials["Crate"], Matrix.CreateTranslation(0, 0.5f, 0));
            AddModel("Mirror", cube, materials["Mirror"], Matrix.CreateScale(0.6f) * Matrix.CreateTranslation(-2f, 0.3f, 0.5f));
            AddModel("Chrome", cube, materials["Chrome"], Matrix.CreateScale(0.6f) * Matrix.CreateTranslation(1.5f, 0.3f, 1.5f));
            AddModel("Sign", cube, materials["Sign"], Matrix.CreateScale(0.6f, 0.6f, 0.05f) * Matrix.CreateTranslation(0f, 1.6f, -2f));
            for (int i = 0; i < 8; i++)
            {
                // The eight pillars are spaced 45 degrees apart on a circle of radius 4; for
                // example, i = 2 gives π/2 and puts the pillar at (0, 1, 4).
                float angle = i * MathHelper.TwoPi / 8;
                var pillar = new GameObject("Pillar", RootGameObject);
                pillar.AddComponent(new PreTransformComponent(Matrix.CreateScale(0.4f, 2f, 0.4f) *
                    Matrix.CreateTranslation(4f * (float)Math.Cos(angle), 1f, 4f * (float)Math.Sin(angle))));
                pillar.AddComponent(new InstancedModelComponent { Model = cube, Material = materials["Pillar"], InstanceTint = Vector4.One });
            }

            // A skinned bar swaying through its "Wave" clip, and a line segment beside it.
            var bar = new GameObject("Bar", RootGameObject);
            bar.AddComponent(new PreTransformComponent(Matrix.CreateTranslation(2f, 0f, -1f)));
            var skinned = new SkinnedModelComponent
            {
                Model = RootGameObject.Content.Load<Model>("GameFrameworkContent/Models/SkinnedBar"),
                Material = materials["Crate"],
            };
            bar.AddComponent(skinned);
            // The "Wave" clip is loaded before Play, so that Play has a clip to run.
            skinned.LoadAnimation("Wave");
            skinned.Play();
            // No reference to the segment is kept; it is not touched again after construction.
            new LineSegment(RootGameObject) { PointA = new Vector3(-2f, 0.05f, 2f), PointB = new Vector3(-1f, 2f, 1f), Color = new Vector4(1f, 1f, 0.2f, 1f) };
            // An arch over the crate, a NURBS curve plotted in line segments.
            var arch = new NurbsCurve(3);
            arch.ControlPoints.Add(new Vector4(-2f, 0f, -2f, 1f));
            arch.ControlPoints.Add(new Vector4(-1f, 3f, -2f, 1f));
            arch.ControlPoints.Add(new Vector4(1f, 3f, -2f, 2f));
            arch.ControlPoints.Add(new Vector4(2f, 0f, -2f, 1f));
            // The knots are created after all four control points are in place, because a knot
            // vector's length depends on how many points the curve has.
            arch.CreateEndpointUniformKnots();
            arch.Plot(RootGameObject, new Vector4(0.3f, 1f, 0.4f, 1f), 0.05f);

            new SkyCubeComponent(RootGameObject) { CubeTexture = RootGameObject.Content.Load<TextureCube>("ExampleContent/Sky") };
            m_Particles = new ParticleBankComponent(RootGameObject, "ExampleContent/Particles.xml");
            RenderManager.HdrPostProcess.LoadSettingsFromFile("ExampleContent/Hdr.xml");

            m_Status = new Text(RootGameObject);
            m_Status.C.Color = Color.White;
            m_Status.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
            m_Status.C.Position = new Vector2(0.02f, 0.02f);
            m_Status.C.Size = 0.04f;
            m_Status.C.TextBuilder.Append("Prompt open");

            // The confirm and cancel callbacks both go through ClosePrompt and differ only in the
            // status text they pass; "OK" is the button text.
            m_Prompt = new PromptPopup(ScreenManager, "The framework example. Press Enter to close this prompt.",
                () => ClosePrompt("Prompt answered: confirmed"), () => ClosePrompt("Prompt answered: cancelled"), "OK");
            // The status keeps reading "Prompt open" until one of the callbacks runs.
            ScreenManager.TransitionPopupOn(m_Prompt);

            base.LoadContent();
        }

        private void AddModel(string name, Model model, Material material, Matrix world)
        {
            var gameObject = new GameObject(name, RootGameObject);
            gameObject.AddComponent(new PreTransformComponent(world));
            gameObject.AddComponent(new ModelComponent { Model = model, Material = material });
        }

        /// <summary>
        /// Every call creates a new ExampleOverlay. From then on, that overlay supplies PostEffect
        /// and BlurRadius to the render stage.
        /// </summary>
        private void ClosePrompt(string status)
        {
            m_Status.C.TextBuilder.Length = 0;
            m_Status.C.TextBuilder.Append(status);
            ScreenManager.TransitionPopupOff(m_Prompt);
            m_Overlay = new ExampleOverlay(RootGameObject, m_Status);
        }

        /// <summary>
        /// The managers are updated first, and the Escape key is checked after them; Exit is called
        /// while the rest of this frame still runs.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            UpdateManagers(gameTime);
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            // The camera circles the scene; a puff of sparks rises from the crate each frame.
            m_Time += gameTime.Dt();
            // The eye moves on a circle of radius 9 at height 4, turning at 0.3 radians per
            // second. One full turn therefore takes 2π / 0.3 ≈ 20.9 seconds.
            Vector3 eye = new Vector3(9f * (float)Math.Cos(m_Time * 0.3f), 4f, 9f * (float)Math.Sin(m_Time * 0.3f));
            m_Camera.View = Matrix.CreateLookAt(eye, new Vector3(0, 0.5f, 0), Vector3.Up);
            // ViewInverse is recomputed here so that it always matches the View set on the line
            // above.
            m_Camera.ViewInverse = Matrix.Invert(m_Camera.View);
            // The aspect ratio is read from the viewport every frame, so the projection keeps up
            // with the viewport's shape.
            m_Camera.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(60), GraphicsDevice.Viewport.AspectRatio, 0.1f, 100f);
            m_Camera.UpdateViewPlanes();
            // One emission per frame at (0, 1.1, 0) with zero velocity; the settings' random
            // velocities supply all of the particles' motion.
            m_Particles["Puff"].Do(new Vector3(0, 1.1f, 0), Vector3.Zero);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            PerformDrawing(gameTime);
            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// Shadow maps, then the sky, the models and the particles into an HDR target, tone mapped
    /// with bloom by the HDR post-process, put on the screen through the chosen post effect, then
    /// the avatars and the 2D layer.
    /// </summary>
    public class SceneStage : RenderingStage
    {
        private RenderTarget2D m_Scene;
        private RenderTarget2D m_Tone;
        private RenderTarget2D m_Blur;

        public SceneStage(RenderManager renderManager) : base(renderManager)
        {
            // Only this target has a depth buffer, because the models are depth-tested while they
            // are drawn into it. The two targets below are plain colour targets of the same size.
            m_Scene = new RenderTarget2D(m_Graphics, m_Graphics.PresentationParameters.BackBufferWidth,
                m_Graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.HdrBlendable, DepthFormat.Depth24);
            renderManager.HdrPostProcess.Initialize(m_Scene);
            m_Tone = new RenderTarget2D(m_Graphics, m_Scene.Width, m_Scene.Height);
            m_Blur = new RenderTarget2D(m_Graphics, m_Scene.Width, m_Scene.Height);
        }

        public override void Draw(GameTime gameTime)
        {
            // The shadow maps are drawn before the scene target is bound, so the models drawn
            // below can use them.
            m_RenderManager.ShadowManager.DrawShadowMaps();
            m_Graphics.SetRenderTarget(m_Scene);
            m_Graphics.Clear(Color.Black);
            m_Graphics.BlendState = BlendState.Opaque;
            // The sky is drawn with depth testing off, and depth is turned back on before the
            // models, which then always draw over it.
            m_Graphics.DepthStencilState = DepthStencilState.None;
            m_Graphics.RasterizerState = RasterizerState.CullNone;
            m_RenderManager.DrawSkyCube();
            m_Graphics.DepthStencilState = DepthStencilState.Default;
            m_RenderManager.DrawAllModels();
            m_RenderManager.DrawParticleSystems(gameTime, null);
            // Tone-maps the HDR scene into m_Tone. The frame's Dt is passed along so the
            // post-process can adjust over time.
            m_RenderManager.HdrPostProcess.Process(m_Scene, m_Tone, gameTime.Dt());
            m_Graphics.SetRenderTarget(null);
            // Each effect writes into a target of its own, then the result is copied to the screen.
            RenderTarget2D result = m_Blur;
            // Effect 1 or 3 writes from m_Tone into m_Blur. Effect 0, or any value not listed,
            // shows m_Tone unchanged.
            switch (((ExampleGame)m_RenderManager.RootObject.Game).PostEffect)
            {
                case 1:
                    m_RenderManager.WigglePostProcess.Apply(m_Tone, m_Blur);
                    break;
                case 2:
                    m_RenderManager.BlurPostProcess.SetBlurRadius(((ExampleGame)m_RenderManager.RootObject.Game).BlurRadius);
                    // The blur works back and forth between the two targets: the horizontal pass
                    // goes from m_Tone into m_Blur, the vertical pass from m_Blur back into
                    // m_Tone, so the result ends up in m_Tone.
                    m_RenderManager.BlurPostProcess.ApplyHorizontalPass(m_Tone, m_Blur);
                    m_RenderManager.BlurPostProcess.ApplyVerticalPass(m_Blur, m_Tone);
                    result = m_Tone;
                    break;
                case 3:
                    m_RenderManager.DropShadowPostProcess.Apply(m_Tone, m_Blur);
                    break;
                default:
                    result = m_Tone;
                    break;
            }
            // The chosen target is copied to the back buffer, because the render target was set to
            // null above.
            m_RenderManager.CopyRenderTarget(result, null, false);
            m_RenderManager.DrawAvatars();
            // The avatars are drawn first; the 2D layer is then blended on top with
            // non-premultiplied alpha.
            m_Graphics.BlendState = BlendState.NonPremultiplied;
            m_RenderManager.Draw2dComponents(gameTime);
        }
    }

    public static class Program
    {
        /// <summary>
        /// The using block disposes of the game once Run returns.
        /// </summary>
        public static void Main(string[] args)
        {
            using (var game = new ExampleGame())
            {
                game.Run();
            }
        }
    }
}
