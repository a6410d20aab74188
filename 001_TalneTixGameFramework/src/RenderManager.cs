using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particle3DSample;
using Microsoft.Xna.Framework.GamerServices;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// This service is added to the root object by SceneRenderingComponent to encapsulate the
    /// graphics API. This keeps the scene rendering component from directly calling Draw
    /// functions on models, SpriteBatches, etc. in case we decide to change rendering APIs
    /// or add post-processing.
    /// </summary>
    public class RenderManager
    {
        // References to commonly used resources
        public GameObject RootObject;                   // Required. Contains references to the game and camera.
        public GraphicsDevice Graphics;                 // Required. The graphics device.
        public SpriteBatch SpriteBatch;                 // Required. Used for drawing 2D elements.
        public GameTime CurrentTime;                    // Periodically updated by the Draw function.
        public LightingParameters Lights;               // Periodically updated by the Draw function.

        public ModelSortManager SortManager;            // List of models, grouped somehow for faster drawing.
        public VertexDeclaration InstanceVertexDeclaration; // This vertex declaration is required to draw models in hardware-instancing passes.

        public BoundingBox SceneExtents;                // Periodically updated by the Draw function.

        public List<RenderingStage> Stages;             // Collection of 2D and 3D rendering passes to be drawn each frame.

        public HdrPostProcess HdrPostProcess;           // Optional. High Dynamic Range post-process. Simulates camera exposure adjustment.
        public BlurPostProcess BlurPostProcess;         // Optional. Gaussian blur post-process. Simulates a camera going out of focus.
        public WigglePostProcess WigglePostProcess;     // Optional. Sinusoidal distortion post-process. Wavy refraction effect.
        public DropShadowPostProcess DropShadowPostProcess; // Optional. Offsets and blurs a layer, then draws the original layer on top. Ideal for adding drop shadows to 2D graphics.

        // Options

        /// <summary>
        /// Should Draw2dComponents() step through the 2D objects and update their animations?
        /// Useful to pause a cutscene or menu button animation.
        /// </summary>
        public bool PauseSpriteAnimations;

        /// <summary>
        /// This object gives a perspective from which to draw the 3D graphics. It must have a CameraComponent.
        /// </summary>
        public GameObject ActiveCamera;

        /// <summary>
        /// This object tells the renderer about any 2d positioning adjustments that need to be done. If
        /// its null, 2d objects are assumed to be in screen space, and the top-left corner is (0, 0).
        /// </summary>
        public Camera2dComponent Camera2d;

        public RasterizerState WireframeState;

        // Internal Variables
        Texture2D m_1PixelWhite;
        AvatarAnimation m_AvatarAnimation;
        AvatarDescription m_ReferenceAvatar;
        AvatarRenderer m_ReferenceAvatarRenderer;

        Effect m_CopyShader;
        Effect m_LitSpriteShader;
        Effect m_LitSpriteDirectionalShader;
        Effect m_LitSpritePointShader;
        Texture2D m_SpriteLightIntensityMap;
        Texture2D m_SpriteLightDirectionMap;

        bool m_ShadowMapsAppliedThisFrame = false;

        Model m_SkyCubeModel;
        Effect m_SkyCubeEffect;

        VertexBufferBinding[] m_VertexBufferBindings;

        public ShadowManager ShadowManager; // Current draws shadow maps. May move this in the future.


        /// <summary>
        /// Gets the camera object. (Easy way to always get the first camera component.)
        /// </summary>
        /// <value>The camera.</value>
        public CameraComponent Camera { get; private set; }


        public RenderManager(GameObject rootObject)
        {
            Stages = new List<RenderingStage>();
            RootObject = rootObject;
            Graphics = RootObject.Game.GraphicsDevice;
            SpriteBatch = new SpriteBatch(Graphics);
            SortManager = new ModelSortManager(RootObject);
            
            // Load shaders
            m_CopyShader = RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/Copy");
            m_LitSpriteShader = RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/LitSprite");
            m_LitSpriteDirectionalShader = RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/LitSpriteDirectionalLight");
            m_LitSpritePointShader = RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/LitSpritePointLight");
            m_SpriteLightDirectionMap = RootObject.GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/PointLightDirectionMap");
            m_SpriteLightIntensityMap = RootObject.GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/PointLightIntensityMap");
            Lights = new LightingParameters();
            ShadowManager = new ShadowManager(RootObject);
            m_SkyCubeEffect = RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/SkyCube");
            m_SkyCubeModel = RootObject.GetContentManager().Load<Model>("GameFrameworkContent/Models/SkyCube");
            m_1PixelWhite = RootObject.GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelWhite");

            HdrPostProcess = new HdrPostProcess(RootObject, SpriteBatch);
            BlurPostProcess = new BlurPostProcess(RootObject, SpriteBatch);
            WigglePostProcess = new WigglePostProcess(this);
            DropShadowPostProcess = new DropShadowPostProcess(this);

            // Vertex declaration used for instancing.
            InstanceVertexDeclaration = new VertexDeclaration(new[] 
                {   new VertexElement( 0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
                    new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
                    new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
                    new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3),
                    new VertexElement(64, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 4),});

            // Reused every instanced draw call: slot 0 for mesh geometry and slot 1 for instance
            // data.
            m_VertexBufferBindings = new VertexBufferBinding[2];

            // Rendering state objects.
            WireframeState = new RasterizerState();
            WireframeState.FillMode = FillMode.WireFrame;

            // The animation to use on the reference avatar.
            m_AvatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Clap);

            // Create a random avatar for use as a reference in avatar calculations.
            m_ReferenceAvatar = AvatarDescription.CreateRandom();
        }

        /// <summary>
        /// Pushes the current shadow maps into every material type and marks them as applied. The
        /// model draw functions call this on their first non-shadow pass of each frame.
        /// </summary>
        public void ApplyShadowParameters()
        {
            for (int i = 0; i < SortManager.MaterialTypes.Count; i++)
                SortManager.MaterialTypes[i].ApplyShadowParameters(ShadowManager);
            m_ShadowMapsAppliedThisFrame = true;
        }

        /// <summary>
        /// Copies a texture to a render target using the copy post-process.
        /// </summary>
        /// <param name="source">The texture to draw from.</param>
        /// <param name="destination">The render target to render into.</param>
        /// <param name="discardAlpha">If the alpha is discarded, destination pixels whose source alpha is zero will not be modified.</param>
        public void CopyRenderTarget(Texture2D source, RenderTarget2D destination, bool discardAlpha)
        {
            // With gDiscardAlpha set, source pixels whose alpha is zero leave the destination
            // untouched. The sprite covers the whole viewport of the new target and keeps the
            // device's current blend state.
            m_CopyShader.Parameters["gDiscardAlpha"].SetValue(discardAlpha);
            Graphics.SetRenderTarget(destination);
            SpriteBatch.Begin(SpriteSortMode.Deferred, Graphics.BlendState, null, null, null, m_CopyShader);
            SpriteBatch.Draw(source, Graphics.Viewport.Bounds, Color.White);
            SpriteBatch.End();
        }

        /// <summary>
        /// Draws the 3D objects, 2D objects, and animated objects based on the passes in Stages.
        /// </summary>
        /// <remarks>
        /// Model selection/filtering, sorting, shader parameter setting, and rendering are all performed
        /// by this function.
        /// </remarks>
        public void Draw(GameTime gameTime)
        {
            CurrentTime = gameTime;

            // Sorts models so they can be drawn faster and appropriately culled. Shader parameters are set.
            PrepareAndSortModels(gameTime);
            Lights.Update(RootObject.Game.Locator);
            UpdateCameraProperties();

            // Find overall scene extents:
            UpdateSceneExtents();

            // Set certain per-frame parameters which are the same for all materials
            m_ShadowMapsAppliedThisFrame = false;

            // Find sky cube, if any
            SkyCubeComponent sky = null;
            List<FrameworkComponent> skyCubeComponents = RootObject.Game.Locator.GetComponents(typeof(SkyCubeComponent));
            if (skyCubeComponents.Count > 0)
                sky = (SkyCubeComponent)skyCubeComponents[0];

            // Scene parameters (camera, lights, sky) go to every material type once per frame,
            // before any stage draws. Sky is null when the scene has no SkyCubeComponent.
            for (int i = 0; i < SortManager.MaterialTypes.Count; i++)
                SortManager.MaterialTypes[i].ApplySceneParameters(Camera, Lights, sky);

            // Draw 3D objects
            for (int i = 0; i < Stages.Count; i++)
            {
                RenderingStage s = Stages[i];
                if (s.Enabled)
                    s.Draw(gameTime);
            }

            // Advance the animation frames of each sprite
            UpdateSpriteAnimations(gameTime);
        }

        /// <summary>
        /// Draws all of the textures and text on the screen. This is automatically called from
        /// the Draw function if your stages have the draw2d flag enabled.
        /// </summary>
        public void Draw2dComponents(GameTime gameTime)
        {
            Draw2dComponents(gameTime, null);
        }

        /// <summary>
        /// Same as the other version of DrawSprites, but this time only components matching the
        /// given group Id will be drawn. This function is exposed for complicated layouts where
        /// certain effects need to be applied and text must be drawn over them, etc.
        /// </summary>
        public void Draw2dComponents(GameTime gameTime, int? groupId)
        {
            // Both text and sprites go into a single deferred batch, so they draw in locator
            // order: later components draw over earlier ones.
            SpriteBatch.Begin(SpriteSortMode.Deferred, Graphics.BlendState);

            Viewport port = Graphics.Viewport;
            int vpWidth = port.Width;
            int vpHeight = Graphics.Viewport.Height;
            Vector2 vpSize = new Vector2(vpWidth, vpHeight);

            List<FrameworkComponent> lst = RootObject.Game.Locator.GetComponents(typeof(Renderable2dComponent));
            for (int i = 0; i < lst.Count; i++)
            {
                TextComponent lbl = lst[i] as TextComponent;
                if (lbl != null)
                {
                    if (groupId.HasValue)
                    {
                        if (lbl.GroupId != groupId.Value)
                            continue;
                    }

                    // Determine scalar to apply to string.
                    float textDisplayHeight;
                    // The scale that turns the font's line spacing into the display height. In
                    // Homogenous mode, Size is a fraction of viewport height: Size 0.05 on a
                    // 720-pixel viewport with LineSpacing 36 gives 0.05×720/36 = 1.0. Other modes
                    // use Camera2d, which must then be set.
                    if (lbl.CoordinateSystem == CoordinateSystem2d.Homogenous)
                    {
                        float vh = Graphics.Viewport.Height;
                        textDisplayHeight = (lbl.Size * vh) / lbl.Font.LineSpacing;
                    }
                    else
                        textDisplayHeight = (lbl.Size * Camera2d.WorldToScreen.Y) / lbl.Font.LineSpacing;

                    // Determine alignment offset
                    Vector2 measure = lbl.Font.MeasureString(lbl.TextBuilder);
                    Vector2 alignmentOffset;
                    // The offset is passed as the DrawString origin, in unscaled font units, so
                    // right and centre alignment pull the text back by its full or half measured
                    // width.
                    switch (lbl.HorizontalAlignment)
                    {
                        // Subtract the vector to cancal out the alignment.
                        case TextHorizontalAlignment.Right:
                            alignmentOffset = new Vector2(measure.X, 0);
                            break;
                        case TextHorizontalAlignment.Center:
                            alignmentOffset = new Vector2(measure.X / 2, 0);
                            break;
                        case TextHorizontalAlignment.Left:
                        default:
                            alignmentOffset = Vector2.Zero;
                            break;
                    }

                    // Figure out the text display position given the chosen coordinates system.
                    Vector2 textDisplayPos;
                    if (lbl.CoordinateSystem == CoordinateSystem2d.Homogenous)
                        textDisplayPos = new Vector2(lbl.Position.X * vpWidth, lbl.Position.Y * vpHeight);
                    else if (lbl.CoordinateSystem == CoordinateSystem2d.ScreenAlignedWorldPixel)
                        textDisplayPos = lbl.Position * Camera2d.WorldToScreen;
                    else
                        textDisplayPos = (lbl.Position - Camera2d.TopLeft) * Camera2d.WorldToScreen;
                    
                    // Draw a shadow under the text.
                    if (lbl.IsShadowed)
                    {
                        float textSize = lbl.Size;

                        // The shadow offset is scaled to the text's size: 77 times Size as a
                        // viewport fraction. For example, Size 0.05 gives a 3.85-pixel offset.
                        // Other modes first convert Size into that fraction.
                        if (lbl.CoordinateSystem != CoordinateSystem2d.Homogenous)
                            textSize = lbl.Size / vpHeight * Camera2d.WorldToScreen.Y;

                        Vector2 dropShadowOffset = new Vector2(77f, 77f) * textSize;
                        Color dropShadowColor = new Color(0, 0, 0, lbl.Alpha);
                        SpriteBatch.DrawString(lbl.Font, lbl.TextBuilder, textDisplayPos + dropShadowOffset, dropShadowColor, 0.0f, alignmentOffset, textDisplayHeight, SpriteEffects.None, 0);
                    }
                    // Draw the text.
                    Color actualTextColor = new Color(lbl.Color.R / 255f * lbl.Alpha, lbl.Color.G / 255f * lbl.Alpha, lbl.Color.B / 255f * lbl.Alpha, lbl.Alpha);
                    SpriteBatch.DrawString(lbl.Font, lbl.TextBuilder, textDisplayPos, actualTextColor, 0.0f, alignmentOffset, textDisplayHeight, SpriteEffects.None, 0);
                }

                // A component that is neither text nor sprite draws nothing. A filtered-out text
                // component skips its sprite check too, through continue.
                SpriteComponent spriteComp = lst[i] as SpriteComponent;
                if (spriteComp != null)
                {
                    if (groupId.HasValue)
                    {
                        if (spriteComp.GroupId != groupId.Value)
                            continue;
                    }

                    // Position is given as the center, so we need to adjust to the upper left corner
                    Vector2 positionUpperLeft = spriteComp.Position;
                    Vector2 size = spriteComp.Size;
                    // Sprite Position is the centre only in Homogenous mode. There both
                    // position and size are fractions of the viewport: centre (0.5,0.5) with size
                    // (0.2,0.2) on 1280×720 gives the top left (512,288) and size 256×144.
                    if (spriteComp.CoordinateSystem == CoordinateSystem2d.Homogenous)
                    {
                        positionUpperLeft = (positionUpperLeft - size / 2) * vpSize;
                        size *= vpSize;
                    }
                    else if (spriteComp.CoordinateSystem == CoordinateSystem2d.ScreenAlignedWorldPixel)
                    {
                        positionUpperLeft *= Camera2d.WorldToScreen;
                        size *= Camera2d.WorldToScreen;
                    }
                    else if (spriteComp.UseCameraPositioning)
                    {
                        Camera2d.ApplyCamera(spriteComp, out positionUpperLeft, out size);
                    }

                    // Default values
                    Rectangle? sourceRect = null;
                    // Scale maps the texture, animation frame or source rectangle onto the target
                    // size. It is recomputed whenever the source region changes.
                    Vector2 scale = new Vector2(size.X / spriteComp.Texture.Width, size.Y / spriteComp.Texture.Height);

                    Texture2D texture = spriteComp.Texture;

                    // Get animation details, if applicable
                    if (spriteComp.CurrentAnimation != null && spriteComp.CurrentAnimation.IsPlaying())
                    {
                        texture = spriteComp.CurrentAnimation.ColorSheet.Texture;
                        spriteComp.CurrentAnimation.GetSourceRectangle(ref sourceRect);
                        scale = new Vector2(size.X / sourceRect.Value.Width, size.Y / sourceRect.Value.Height);
                    }

                    // Get static section, if applicable
                    if (spriteComp.SourceRectangle.HasValue)
                    {
                        if (sourceRect.HasValue)
                        {
                            // A static SourceRectangle is offset inside the current animation
                            // frame rather than replacing it, and its width and height are used as
                            // given.
                            sourceRect = new Rectangle(
                                sourceRect.Value.X + spriteComp.SourceRectangle.Value.X,
                                sourceRect.Value.Y + spriteComp.SourceRectangle.Value.Y,
                                spriteComp.SourceRectangle.Value.Width,
                                spriteComp.SourceRectangle.Value.Height);
                        }
                        else
                            sourceRect = spriteComp.SourceRectangle;

                        scale = new Vector2(size.X / sourceRect.Value.Width, size.Y / sourceRect.Value.Height);
                    }

                    // Handle tinting and alpha
                    Color spriteColor = new Color(spriteComp.Tint.X, spriteComp.Tint.Y, spriteComp.Tint.Z, spriteComp.Tint.W * spriteComp.Alpha);

                    float drawRotation = 0f;
                    // Rotating by −π/2 about the top-left corner would swing the sprite above its
                    // position, so Y is pushed down by the rotated extent.
                    if (spriteComp.Rotate90Clockwise)
                    {
                        drawRotation = -MathHelper.Pi / 2;
                        positionUpperLeft.Y += spriteComp.Size.Y * scale.Y;
                    }

                    SpriteEffects flipFlags = SpriteEffects.None;

                    if (spriteComp.FlipHorizontally)
                        flipFlags |= SpriteEffects.FlipHorizontally;
                    if (spriteComp.FlipVertically)
                        flipFlags |= SpriteEffects.FlipVertically;
                    SpriteBatch.Draw(texture, positionUpperLeft, sourceRect, spriteColor, drawRotation, Vector2.Zero, scale, flipFlags, 0);
                }
            }
            SpriteBatch.End();
        }

        /// <summary>
        /// Draws 2D Entity2dComponents as red squares. Used for debugging physics in 2D scenes.
        /// </summary>
        public void Draw2dPhysicsEntities(GameTime gameTime)
        {
            // Physics squares
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, WireframeState);
            List<FrameworkComponent> entities = RootObject.Game.Locator.GetComponents(typeof(Entity2dComponent));
            for (int i = 0; i < entities.Count; i++)
            {
                Entity2dComponent ent2d = entities[i] as Entity2dComponent;
                if (ent2d != null)
                {
                    if (ent2d.IsEnabled && ent2d.Box != null)
                    {
                        Vector2 topLeft = ent2d.Box.TopLeft;
                        Vector2 size = ent2d.Box.Size;
                        if (Camera2d != null)
                        {
                            topLeft = (topLeft - Camera2d.TopLeft) * Camera2d.WorldToScreen;
                            size *= Camera2d.WorldToScreen;
                        }
                        SpriteBatch.Draw(m_1PixelWhite, topLeft, null, Color.White, 0, Vector2.Zero, size, SpriteEffects.None, 0);
                    }
                }
            }
            SpriteBatch.End();
        }

        /// <summary>
        /// Draws all lit sprites into the given channel.
        /// </summary>
        public void DrawLitSprites(GameTime gameTime, LitSpriteChannel channel)
        {
            DrawLitSprites(gameTime, channel, null);
        }

        /// <summary>
        /// Draws the lit sprites into the given channel, optionally only those matching the given group Id
        /// and silhouette setting.
        /// </summary>
        public void DrawLitSprites(GameTime gameTime, LitSpriteChannel channel, int? groupId, bool? drawSillhouetted=null)
        {
            // The normal channel draws immediately because shader parameters change per sprite
            // before each Draw. The diffuse channel has no per-sprite shader state, so it can be
            // sorted by texture.
            SpriteSortMode sortMode;
            if (channel == LitSpriteChannel.Normal)
            {
                m_LitSpriteShader.CurrentTechnique = m_LitSpriteShader.Techniques["NormalSpecular"];
                sortMode = SpriteSortMode.Immediate;
            }
            else
            {
                m_LitSpriteShader.CurrentTechnique = m_LitSpriteShader.Techniques["Diffuse"];
                sortMode = SpriteSortMode.Texture;
                // In the diffuse pass, gSillhouetteOnly is set once for the whole batch and is
                // false when no filter is given.
                if (drawSillhouetted.HasValue)
                    m_LitSpriteShader.Parameters["gSillhouetteOnly"].SetValue(drawSillhouetted.Value);
                else
                    m_LitSpriteShader.Parameters["gSillhouetteOnly"].SetValue(false);
            }

            SpriteBatch.Begin(sortMode, BlendState.NonPremultiplied, null, null, null, m_LitSpriteShader);

            List<FrameworkComponent> components = RootObject.Game.Locator.GetComponents(typeof(LitSpriteComponent));
            for (int i = 0; i < components.Count; i++)
            {
                LitSpriteComponent comp = components[i] as LitSpriteComponent;
                if (comp != null)
                {
                    if (groupId.HasValue)
                    {
                        if (comp.GroupId != groupId.Value)
                            continue;
                    }

                    // When a silhouette setting is given, only sprites whose DrawSillhouetteOnly
                    // matches it are drawn.
                    if (drawSillhouetted.HasValue)
                    {
                        if (comp.DrawSillhouetteOnly != drawSillhouetted.Value)
                            continue;
                    }

                    Vector2 position = comp.TopLeft;
                    Vector2 size = comp.Size;

                    if (comp.UseCameraPositioning)
                    {
                        Camera2d.ApplyCamera(comp, out position, out size);
                    }

                    Color channelColor = Color.White;

                    if (channel == LitSpriteChannel.Color)
                    {
                        channelColor = new Color(comp.Tint.X, comp.Tint.Y, comp.Tint.Z, comp.Tint.W * comp.Alpha);
                    }
                    else if (channel == LitSpriteChannel.Normal)
                    {
                        channelColor = new Color(1f, 1f, 1f, comp.Alpha);
                    }

                    Texture2D texture = (channel == LitSpriteChannel.Color) ? comp.ColorTexture : comp.NormalTexture;
                    Rectangle? sourceRect = null;
                    Vector2 scale = new Vector2(size.X / texture.Width, size.Y / texture.Height);
                    Texture2D specularTexture = comp.SpecularTexture;

                    if (comp.CurrentAnimation != null && comp.CurrentAnimation.IsPlaying())
                    {
                        texture = (channel == LitSpriteChannel.Color) ? comp.CurrentAnimation.ColorSheet.Texture : comp.CurrentAnimation.NormalSheet.Texture;
                        // An animation replaces the specular texture as well, so SpecularSheet
                        // must be set even when only NormalSheet is used.
                        specularTexture = comp.CurrentAnimation.SpecularSheet.Texture;
                        comp.CurrentAnimation.GetSourceRectangle(ref sourceRect);
                        scale = new Vector2(size.X / sourceRect.Value.Width, size.Y / sourceRect.Value.Height);
                    }

                    if (comp.SourceRectangle.HasValue)
                    {
                        if (sourceRect.HasValue)
                        {
                            sourceRect = new Rectangle(
                                sourceRect.Value.X + comp.SourceRectangle.Value.X,
                                sourceRect.Value.Y + comp.SourceRectangle.Value.Y,
                                comp.SourceRectangle.Value.Width,
                                comp.SourceRectangle.Value.Height);
                        }
                        else
                            sourceRect = comp.SourceRectangle;

                        scale = new Vector2(size.X / sourceRect.Value.Width, size.Y / sourceRect.Value.Height);
                    }


                    float drawRotation = 0f;
                    Vector3 normalScale = new Vector3(1f ,1f, 1f);
                    // The turn is the opposite of the plain sprite path, so X is pushed right
                    // instead of Y down. normalScale records each rotation and flip so the shader
                    // can turn normals to match.
                    if (comp.Rotate90Clockwise)
                    {
                        drawRotation = MathHelper.Pi / 2;
                        position.X += comp.Size.Y * scale.Y;
                        normalScale.Z = -1;
                    }

                    SpriteEffects flipFlags = SpriteEffects.None;

                    if (comp.FlipHorizontally)
                    {
                        flipFlags |= SpriteEffects.FlipHorizontally;
                        normalScale.X = -1;
                    }
                    if (comp.FlipVertically)
                    {
                        flipFlags |= SpriteEffects.FlipVertically;
                        normalScale.Y = -1;
                    }

                    // Set the wrapped effect's parameters
                    if (channel == LitSpriteChannel.Normal)
                    {
                        m_LitSpriteShader.Parameters["gSpecularTex"].SetValue(specularTexture);
                        m_LitSpriteShader.Parameters["gNormalScale"].SetValue(normalScale);
                        m_LitSpriteShader.Parameters["gSillhouetteOnly"].SetValue(comp.DrawSillhouetteOnly);
                        
                    }

                    SpriteBatch.Draw(texture, position, sourceRect, channelColor, drawRotation, Vector2.Zero, scale, flipFlags, 0);

                }
            }

            SpriteBatch.End();
        }

        /// <summary>
        /// Draws all directional and point sprite lights using the given diffuse and normal/specular buffers.
        /// </summary>
        public void DrawLitSpriteLights(GameTime gameTime, Texture2D diffuseBuffer, Texture2D normalSpecularBuffer)
        {
            DrawLitSpriteLights(gameTime, diffuseBuffer, normalSpecularBuffer, null);
        }

        /// <summary>
        /// Draws the directional and point sprite lights using the given diffuse and normal/specular buffers,
        /// optionally only those matching the given group Id.
        /// </summary>
        public void DrawLitSpriteLights(GameTime gameTime, Texture2D diffuseBuffer, Texture2D normalSpecularBuffer, int? groupId)
        {
            #region Directional
            // Each directional light adds a full-viewport quad with additive blending, and
            // parameters change per light, so the batch runs in Immediate mode.
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, null, m_LitSpriteDirectionalShader);
            m_LitSpriteDirectionalShader.Parameters["gDiffuseTex"].SetValue(diffuseBuffer);
            m_LitSpriteDirectionalShader.Parameters["gNormalTex"].SetValue(normalSpecularBuffer);

            Viewport vp = Graphics.Viewport;
            int vpWidth = vp.Width;
            int vpHeight = Graphics.Viewport.Height;
            Vector2 vpSize = new Vector2(vpWidth, vpHeight);

            List<FrameworkComponent> lights = RootObject.Game.Locator.GetComponents(typeof(DirectionalSpriteLightComponent));
            for (int i = 0; i < lights.Count; i++)
            {
                DirectionalSpriteLightComponent light = lights[i] as DirectionalSpriteLightComponent;
                if (light != null)
                {
                    if (groupId.HasValue)
                    {
                        if (light.GroupId != groupId.Value)
                            continue;
                    }
                    
                    // No environment adjustments needed (DirectionalSpriteLightComponent doesnt have a special camera switch like the other ones)

                    Rectangle r = new Rectangle(0, 0, vpWidth, vpHeight);
                    m_LitSpriteDirectionalShader.Parameters["gLightDirection"].SetValue(light.Direction);
                    m_LitSpriteDirectionalShader.Parameters["gLightColor"].SetValue(light.Color);
                    m_LitSpriteDirectionalShader.Parameters["gAmbientColor"].SetValue(light.Ambient);
                    SpriteBatch.Draw(m_1PixelWhite, r, Color.White);
                }
            }
            SpriteBatch.End();
            #endregion
            #region Point
            // Point lights add a quad over their own bounds. Position and size are passed as
            // viewport fractions: top left (640,360) on 1280×720 gives (0.5,0.5).
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, null, m_LitSpritePointShader);
            m_LitSpritePointShader.Parameters["gDiffuseTex"].SetValue(diffuseBuffer);
            m_LitSpritePointShader.Parameters["gNormalTex"].SetValue(normalSpecularBuffer);
            m_LitSpritePointShader.Parameters["gLightDirectionTex"].SetValue(m_SpriteLightDirectionMap);
            m_LitSpritePointShader.Parameters["gLightIntensityTex"].SetValue(m_SpriteLightIntensityMap);

            lights = RootObject.Game.Locator.GetComponents(typeof(PointSpriteLightComponent));
            for (int i = 0; i < lights.Count; i++)
            {
                PointSpriteLightComponent light = lights[i] as PointSpriteLightComponent;
                if (light != null)
                {
                    if (groupId.HasValue)
                    {
                        if (light.GroupId != groupId.Value)
                            continue;
                    }

                    Vector2 position = light.TopLeft;
                    Vector2 size = light.Size;
                    // UseCameraPositioning here requires Camera2d to be set.
                    if (light.UseCameraPositioning)
                    {
                        Camera2d.ApplyCamera(light, out position, out size);
                    }

                    m_LitSpritePointShader.Parameters["gLightColor"].SetValue(light.Color);
                    m_LitSpritePointShader.Parameters["gLightPositionTopLeft"].SetValue(position / vpSize);
                    m_LitSpritePointShader.Parameters["gLightSize"].SetValue(size / vpSize);
                    SpriteBatch.Draw(m_1PixelWhite, position, null, Color.White, 0, Vector2.Zero, size, SpriteEffects.None, 0);
                }
            }
            SpriteBatch.End();
            #endregion
        }


        public void DrawAllModels()
        {
 	        // Without a camera neither model path draws, and shadow parameters are not applied.
 	        if(Camera == null)
                return;
            DrawNormalModels(null, false);
            DrawInstancedModels(null, false);
        }

        public void DrawModelsByGroup(int groupId)
        {
            if(Camera == null)
                return;
            DrawNormalModels(groupId, false);
            DrawInstancedModels(groupId, false);
        }

        public void DrawAvatars()
        {
            // AdjustedBindPose is shared by all avatars and built once from a reference avatar.
            // Until its renderer is Ready, no avatars draw at all, and this is tried again each
            // frame.
            if (AvatarComponent.AdjustedBindPose == null)
            {
                // The avatar renderer will blow up your program if you try to construct
                // it too early. That's why we're delaying loading until we're sure we
                // really need it.
                if (null == m_ReferenceAvatarRenderer)
                    m_ReferenceAvatarRenderer = new AvatarRenderer(m_ReferenceAvatar);

                if (m_ReferenceAvatarRenderer.State != AvatarRendererState.Ready)
                    return;

                AvatarComponent.AdjustedBindPose = new Matrix[m_ReferenceAvatarRenderer.BindPose.Count];

                for (int i = 0; i < AvatarComponent.AdjustedBindPose.Length; i++)
                {
                    Vector3 scl;
                    Quaternion rot;
                    Vector3 pos;
                    m_ReferenceAvatarRenderer.BindPose[i].Decompose(out scl, out rot, out pos);
                    // Each bind-pose bone keeps its rotation. Its translation is scaled by 0.01
                    // and by the bone's own scale. For example, a bone at (0,100,0) with scale 1
                    // becomes (0,1,0).
                    AvatarComponent.AdjustedBindPose[i] = Matrix.Identity * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(pos * 0.01f * scl);
                }
            }

            List<FrameworkComponent> lst = RootObject.Game.Locator.GetComponents(typeof(AvatarComponent));
            for (int i = 0; i < lst.Count; i++)
            {
                AvatarComponent avatarComponent = ((AvatarComponent)lst[i]);
                // Each avatar's renderer is created on first draw and is skipped until its state
                // is Ready.
                if (avatarComponent.Renderer == null)
                    avatarComponent.Renderer = new AvatarRenderer(avatarComponent.Description, true);

                if (avatarComponent.Renderer.State == AvatarRendererState.Ready)
                {
                    Matrix worldMatrix;
                    avatarComponent.Owner.GetTransform(out worldMatrix);
                    avatarComponent.Renderer.World = worldMatrix;
                    // This uses ActiveCamera directly rather than Camera, so avatars need
                    // ActiveCamera to hold a CameraComponent.
                    avatarComponent.Renderer.View = ActiveCamera.Find<CameraComponent>().View;
                    avatarComponent.Renderer.Projection = ActiveCamera.Find<CameraComponent>().Projection;
                    if (Lights.Ambient != null)
                        avatarComponent.Renderer.AmbientLightColor = new Vector3(Lights.Ambient.Color.X, Lights.Ambient.Color.Y, Lights.Ambient.Color.Z);
                    if (Lights.Directional != null)
                    {
                        avatarComponent.Renderer.LightColor = new Vector3(Lights.Directional.Color.X, Lights.Directional.Color.Y, Lights.Directional.Color.Z);
                        // The light direction is negated before it goes to the avatar renderer.
                        avatarComponent.Renderer.LightDirection = -Lights.Directional.Direction;
                    }

                    IList<Matrix> thisPose;
                    // A CustomPose on the component replaces the shared adjusted bind pose.
                    if (avatarComponent.CustomPose != null)
                        thisPose = avatarComponent.CustomPose;
                    else
                        thisPose = AvatarComponent.AdjustedBindPose;

                    m_AvatarAnimation.Update(TimeSpan.FromSeconds(0), false);
                    avatarComponent.Renderer.Draw(thisPose, new AvatarExpression());
                }
            }
        }

        public void DrawInstancedModels(int? materialGroupId, bool isShadowPass)
        {
            Matrix[] absoluteBoneTransforms = Resources.MatrixArrays.Take();

            // The shadow flag is checked before the loop, so the first colour pass of the frame
            // applies the shadow maps before any material is bound.
            if (m_ShadowMapsAppliedThisFrame == false && isShadowPass == false)
                ApplyShadowParameters();

            Model lastModel = null;
            Material lastMaterial = null;
            Effect wrappedEffect = null;

            // Buffers are visited in SortManager order. Bone transforms and effect setup are
            // reused only while consecutive entries share a model or material, so the savings
            // depend on that sort grouping them.
            for(int i = 0; i < SortManager.InstancedModelBuffers.Count; i++)
            {
                WrappedVertexBuffer wvb = SortManager.InstancedModelBuffers[i];

                // Optimize slightly: Only update bone transforms if the model changes.
                if (wvb.Model != lastModel)
                {
                    // The pooled array may be shorter than this model's bone count. It is grown in
                    // place, and the grown array is the one given back to the pool at the end.
                    if (absoluteBoneTransforms.Length < wvb.Model.Bones.Count)
                        Array.Resize(ref absoluteBoneTransforms, wvb.Model.Bones.Count);

                    wvb.Model.CopyAbsoluteBoneTransformsTo(absoluteBoneTransforms);
                    lastModel = wvb.Model;
                }
                // The group and shadow filters come after the bone-transform update. A skipped
                // entry still sets lastModel, so a following entry with the same model can reuse
                // the transforms.
                if (materialGroupId.HasValue)
                {
                    if (wvb.Material.GroupId != materialGroupId.Value)
                        continue;
                }
                if(isShadowPass && !wvb.Material.CastsShadows)
                    continue;

                // Dispatch the draw call to the material, which sets shader parameters and passes through to
                // the model's Draw() function.
                // If the material hasn't changed, just use the effect object from a previous iteration (from the last model).
                if (wvb.Material != lastMaterial)
                {
                    lastMaterial = wvb.Material;

                    if (isShadowPass)
                    {
                        wrappedEffect = ShadowManager.Shader;
                        wrappedEffect.Parameters["gColorTex"].SetValue(wvb.Material.GetColorTexture());
                    }
                    else
                    {
                        wrappedEffect = wvb.Material.Shader;
                        wvb.Material.ApplyMaterialParameters();
                    }
                    // Instanced drawing always uses the "HardwareInstancing" technique, in both
                    // the colour and the shadow shader. The technique is set only when the
                    // material changes, because both branches pick a fresh effect then.
                    wrappedEffect.CurrentTechnique = wrappedEffect.Techniques["HardwareInstancing"];
                }
                foreach (ModelMesh mesh in wvb.Model.Meshes)
                {
                    // Only the mesh's bone transform is used as the world matrix here.
                    // Per-instance placement comes from the second vertex stream (see
                    // InstanceVertexDeclaration).
                    wrappedEffect.Parameters["gWorldXf"].SetValue(absoluteBoneTransforms[mesh.ParentBone.Index]);

                    DynamicVertexBuffer dvb = wvb.GetVertexBuffer();

                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        // Set vertex buffer and index buffer.
                        m_VertexBufferBindings[0] = new VertexBufferBinding(part.VertexBuffer, part.VertexOffset, 0);
                        m_VertexBufferBindings[1] = new VertexBufferBinding(dvb, 0, 1);
                        Graphics.SetVertexBuffers(m_VertexBufferBindings);
                        Graphics.Indices = part.IndexBuffer;

                        // Draw the mesh through each effect pass
                        foreach (EffectPass pass in wrappedEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();
                            Graphics.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount, wvb.Count);
                        }
                    }
                }
            }
            Resources.MatrixArrays.GiveBack(absoluteBoneTransforms);
        }

        public void DrawNormalModels(int? materialGroupId, bool isShadowPass)
        {
            // Optimize slightly by allocating one workspace and resizing it as necessary.
            Matrix[] absoluteBoneTransforms = Resources.MatrixArrays.Take();

            // The shadow flag is checked before the loop, so the first colour pass of the frame
            // applies the shadow maps before any material is bound.
            if (m_ShadowMapsAppliedThisFrame == false && isShadowPass == false)
                ApplyShadowParameters();

            Model lastModel = null;
            Material lastMaterial = null;
            Effect wrappedEffect = null;
            for (int i = 0; i < SortManager.NormalModels.Count; i++)
            {
                // Each entry groups components that share a model and material, so element 0
                // stands for the whole group. The group is assumed non-empty.
                List<ModelComponent> components = SortManager.NormalModels[i];

                Model model = components[0].Model;
                Material material = components[0].Material;

                if (materialGroupId.HasValue)
                {
                    if (material.GroupId != materialGroupId.Value)
                        continue;
                }

                if (isShadowPass && !material.CastsShadows)
                    continue;

                // Optimize slightly: Only update bone transforms if the model changes.
                if (model != lastModel)
                {
                    // The pooled array may be shorter than this model's bone count. It is grown in
                    // place, and the grown array is the one given back to the pool at the end.
                    if (absoluteBoneTransforms.Length < model.Bones.Count)
                        Array.Resize(ref absoluteBoneTransforms, model.Bones.Count);

                    model.CopyAbsoluteBoneTransformsTo(absoluteBoneTransforms);
                    lastModel = model;
                }

                // If the material hasn't changed, just use the effect object from a previous iteration (from the last model).
                if (material != lastMaterial)
                {
                    if (isShadowPass)
                    {
                        wrappedEffect = ShadowManager.Shader;
                        wrappedEffect.Parameters["gColorTex"].SetValue(material.GetColorTexture());
                    }
                    else
                    {
                        wrappedEffect = material.Shader;
                        material.ApplyMaterialParameters();
                    }
                    lastMaterial = material;
                }

                // Dispatch the draw call to the ModelComponent, which sets additional shader parameters and passes through to
                // the model's Draw() function.
                foreach (ModelMesh mesh in model.Meshes)
                {
                    // Meshes loop on the outside and components on the inside, so one mesh's
                    // buffers are drawn for every component before moving to the next mesh.
                    for (int mc = 0; mc < components.Count; mc++)
                    {
                        
                        // Mesh filter
                        ModelComponent mcToDraw = components[mc];
                        // A null or empty MeshFilter draws every mesh. Otherwise HideSelected
                        // skips the listed meshes and DrawSelected draws only them.
                        if (mcToDraw.MeshFilter != null && mcToDraw.MeshFilter.Length > 0)
                        {
                            bool containsMesh = mcToDraw.MeshFilter.Contains(mesh.Name);
                            if ((containsMesh && mcToDraw.MeshFilterMode == MeshFilterMode.HideSelected) ||
                                 (!containsMesh && mcToDraw.MeshFilterMode == MeshFilterMode.DrawSelected))
                                continue;
                        }

                        // World xf
                        Matrix objXfs;
                        mcToDraw.Owner.GetTransform(out objXfs);
                        // The bone transform is applied first, then the owner's world transform.
                        // For example, a mesh offset one unit up on an object at x=5 ends up at
                        // (5,1,0).
                        wrappedEffect.Parameters["gWorldXf"].SetValue(absoluteBoneTransforms[mesh.ParentBone.Index] * objXfs);

                        // Skinned parameters
                        SkinnedModelComponent skinnedObject = components[mc] as SkinnedModelComponent;
                        if (skinnedObject != null)
                        {
                            // The technique is picked per component because one group may hold
                            // both skinned and plain components that share a material.
                            wrappedEffect.CurrentTechnique = wrappedEffect.Techniques["NoInstancingSkinned"];
                            wrappedEffect.Parameters["gSkinXfs"].SetValue(skinnedObject.GetSkinTransforms());
                        }
                        else
                            wrappedEffect.CurrentTechnique = wrappedEffect.Techniques["NoInstancing"];

                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            Graphics.SetVertexBuffer(part.VertexBuffer, part.VertexOffset);
                            Graphics.Indices = part.IndexBuffer;

                            // Draw the mesh through each effect pass
                            foreach (EffectPass pass in wrappedEffect.CurrentTechnique.Passes)
                            {
                                pass.Apply();
                                Graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                            }
                        }
                    }
                }
            }
            Resources.MatrixArrays.GiveBack(absoluteBoneTransforms);
        }

        public void DrawParticleSystems(GameTime gameTime, int? groupId)
        {
            if (Camera == null)
                return;

            List<FrameworkComponent> lst = RootObject.Game.Locator.GetComponents(typeof(ParticleBankComponent));
            for (int i = 0; i < lst.Count; i++)
            {
                ParticleBankComponent bank = lst[i] as ParticleBankComponent;
                // Every system in every bank gets this frame's camera before drawing, because the
                // systems keep their own view and projection.
                foreach (ParticleSystem ps in bank.Systems.Values)
                {
                    if (groupId.HasValue)
                    {
                        if (ps.Settings.GroupId != groupId.Value)
                            continue;
                    }
                    ps.SetCamera(Camera.View, Camera.Projection);
                    ps.Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Finds a SkyCubeComponent in the scene, and renders it using the active camera's view and projection.
        /// Note that the sky cube is not selected by model filters yet. There may be more than one SkyCubeComponent
        /// in a scene, but only the first one will be used.
        /// </summary>
        public void DrawSkyCube()
        {
            // Only the first SkyCubeComponent is used. The scene lookup happens before the camera
            // check.
            List<FrameworkComponent> comps = RootObject.Game.Locator.GetComponents(typeof(SkyCubeComponent));
            if (comps.Count < 1)
                return;
            SkyCubeComponent sky = (SkyCubeComponent)comps[0];

            if (Camera == null)
                return;

            Matrix skyView = Camera.View;
            skyView.Translation = Vector3.Zero;
            skyView = sky.Orientation * skyView;
            m_SkyCubeEffect.Parameters["gViewProjXf"].SetValue(skyView * Camera.Projection);
            m_SkyCubeEffect.Parameters["gCubeTex"].SetValue(sky.CubeTexture);
            m_SkyCubeEffect.Parameters["gTint"].SetValue(sky.Tint);
            // The sky cube model is drawn from its first mesh part only, with the first pass of
            // the current technique.
            ModelMeshPart mp = m_SkyCubeModel.Meshes[0].MeshParts[0];
            Graphics.SetVertexBuffer(mp.VertexBuffer, mp.VertexOffset);
            Graphics.Indices = mp.IndexBuffer;
            m_SkyCubeEffect.CurrentTechnique.Passes[0].Apply();
            Graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mp.NumVertices, mp.StartIndex, mp.PrimitiveCount);
        }

        /// <summary>
        /// Gathers instanced, plain and skinned model components and hands them to SortManager. It
        /// runs first in Draw because the scene extents, the shadow parameters and every model draw
        /// read the sorted lists.
        /// </summary>
        private void PrepareAndSortModels(GameTime gameTime)
        {
            // Get a list of the instanced component objects.
            List<FrameworkComponent> instanceObjects = RootObject.Game.Locator.GetComponents(typeof(InstancedModelComponent));


            // Get a list of the 3d objects and the skinned objects.
            List<FrameworkComponent> objects3dComposition = RootObject.Game.Locator.GetComponents(typeof(ModelComponent));
            List<FrameworkComponent> skinnedComps = RootObject.Game.Locator.GetComponents(typeof(SkinnedModelComponent));

            // Animate them and include them with the regular models.
            for (int i = 0; i < skinnedComps.Count; i++)
            {
                ((SkinnedModelComponent)skinnedComps[i]).AdvanceAnimation(gameTime);
                // Skinned components are added to the plain model list so the same
                // material-grouped path draws them. DrawNormalModels tells them apart per
                // component and switches to the skinned technique.
                objects3dComposition.Add(skinnedComps[i]);
            }

            // Prepare all the objects to be drawn by the draw functions.
            SortManager.Sort(instanceObjects, objects3dComposition);
        }

        /// <summary>
        /// Camera is refreshed only when ActiveCamera is set. With ActiveCamera null, Camera keeps
        /// whatever it held before, which is null until a camera is first found. The 3D draw
        /// functions return early when Camera is null.
        /// </summary>
        private void UpdateCameraProperties()
        {
            // Find the camera
            if (ActiveCamera != null)
                Camera = ActiveCamera.Find<CameraComponent>();
            if (Camera == null)
                return;

            Camera.UpdateViewPlanes();
        }

        private void UpdateSceneExtents()
        {
            // Runs after PrepareAndSortModels so the extents reflect this frame's sorted models.
            SceneExtents = GeometryUtilities.GetExtents(SortManager);
        }

        private void UpdateSpriteAnimations(GameTime gameTime)
        {
            // When paused, neither plain nor lit sprite animations advance, but sprites still draw
            // their current frame.
            if (PauseSpriteAnimations)
                return;
            List<FrameworkComponent> comps = RootObject.Game.Locator.GetComponents(typeof(SpriteComponent));
            List<FrameworkComponent> lit_comps = RootObject.Game.Locator.GetComponents(typeof(LitSpriteComponent));

            for (int i = 0; i < comps.Count; i++)
            {
                SpriteComponent spriteComp = comps[i] as SpriteComponent;
                if (spriteComp.CurrentAnimation != null)
                    spriteComp.CurrentAnimation.Advance(gameTime);
            }
            for (int i = 0; i < lit_comps.Count; i++)
            {
                LitSpriteComponent spriteComp = lit_comps[i] as LitSpriteComponent;
                if (spriteComp.CurrentAnimation != null)
                    spriteComp.CurrentAnimation.Advance(gameTime);
            }
        }
    }
}
