using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using TalneTix.GameFramework;

namespace Particle3DSample
{
    /// <summary>
    /// A pool of camera-facing particles. Each particle is a quad of four ParticleVertex values
    /// that store where and when it was born; the ParticleEffect moves, sizes, turns and fades it
    /// from those on the GPU. Particles live in a ring: new ones are added at the free end and
    /// the oldest are retired from the active end once Settings.Duration (plus its randomness)
    /// has passed.
    /// </summary>
    public class ParticleSystem
    {
        public const string EFFECT_NAME = "GameFrameworkContent/Effects/ParticleEffect";

        public ParticleSettings Settings { get; private set; }

        private GameObject m_Owner;
        private Effect m_Effect;
        private ParticleVertex[] m_Vertices;
        private DynamicVertexBuffer m_VertexBuffer;
        private IndexBuffer m_IndexBuffer;
        private int m_FirstActive;
        private int m_FirstFree;
        private int m_ActiveCount;
        private bool m_IsDirty;
        private float m_CurrentTime;

        public ParticleSystem(GameObject owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// (Re)builds the buffers for Settings.MaxParticles, drops any live particles, and loads
        /// the effect and the texture named by the settings.
        /// </summary>
        public void Initialize(ParticleSettings settings)
        {
            Settings = settings;
            GraphicsDevice device = m_Owner.Game.GraphicsDevice;

            m_Vertices = new ParticleVertex[settings.MaxParticles * 4];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                m_Vertices[i * 4 + 0].Corner = new Short2(-1, -1);
                m_Vertices[i * 4 + 1].Corner = new Short2(1, -1);
                m_Vertices[i * 4 + 2].Corner = new Short2(1, 1);
                m_Vertices[i * 4 + 3].Corner = new Short2(-1, 1);
            }
            m_FirstActive = m_FirstFree = m_ActiveCount = 0;

            if (m_VertexBuffer != null)
                m_VertexBuffer.Dispose();
            m_VertexBuffer = new DynamicVertexBuffer(device, ParticleVertex.VertexDeclaration, m_Vertices.Length, BufferUsage.WriteOnly);

            int[] indices = new int[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                indices[i * 6 + 0] = i * 4 + 0;
                indices[i * 6 + 1] = i * 4 + 1;
                indices[i * 6 + 2] = i * 4 + 2;
                indices[i * 6 + 3] = i * 4 + 0;
                indices[i * 6 + 4] = i * 4 + 2;
                indices[i * 6 + 5] = i * 4 + 3;
            }
            if (m_IndexBuffer != null)
                m_IndexBuffer.Dispose();
            m_IndexBuffer = new IndexBuffer(device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
            m_IndexBuffer.SetData(indices);

            // Each system has its own copy of the effect, because its settings live in the
            // effect's parameters.
            m_Effect = m_Owner.Content.Load<Effect>(EFFECT_NAME).Clone();
            EffectParameterCollection parameters = m_Effect.Parameters;
            parameters["gDuration"].SetValue(settings.Duration);
            parameters["gDurationRandomness"].SetValue(settings.DurationRandomness);
            parameters["gGravity"].SetValue(settings.Gravity);
            parameters["gEndVelocity"].SetValue(settings.EndVelocity);
            parameters["gMinColor"].SetValue(settings.MinColor);
            parameters["gMaxColor"].SetValue(settings.MaxColor);
            parameters["gRotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["gStartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["gEndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
            parameters["gAlphaAdjustment"].SetValue(settings.AlphaAdjustment);
            if (settings.TextureName != null)
                parameters["gTexture"].SetValue(m_Owner.Content.Load<Texture2D>(settings.TextureName));
        }

        /// <summary>
        /// Starts a particle at the position. Its velocity is the given velocity scaled by
        /// EmitterVelocitySensitivity plus a random horizontal and vertical velocity from the
        /// settings. Nothing is added while every particle is alive.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (m_ActiveCount >= Settings.MaxParticles)
                return;

            Random random = RandomUtilities.Generator;
            velocity *= Settings.EmitterVelocitySensitivity;
            float horizontal = MathHelper.Lerp(Settings.MinHorizontalVelocity, Settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double angle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontal * (float)Math.Cos(angle);
            velocity.Z += horizontal * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(Settings.MinVerticalVelocity, Settings.MaxVerticalVelocity, (float)random.NextDouble());
            Color randomValues = new Color((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));

            for (int i = 0; i < 4; i++)
            {
                int vertex = m_FirstFree * 4 + i;
                m_Vertices[vertex].Position = position;
                m_Vertices[vertex].Velocity = velocity;
                m_Vertices[vertex].Random = randomValues;
                m_Vertices[vertex].Time = m_CurrentTime;
            }
            m_FirstFree = (m_FirstFree + 1) % Settings.MaxParticles;
            m_ActiveCount++;
            m_IsDirty = true;
        }

        /// <summary>
        /// Advances the system's clock and retires the particles that have lived out the longest
        /// possible duration.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            m_CurrentTime += gameTime.Dt();
            float lifetime = Settings.Duration * (1 + Settings.DurationRandomness);
            while (m_ActiveCount > 0 && m_CurrentTime - m_Vertices[m_FirstActive * 4].Time >= lifetime)
            {
                m_FirstActive = (m_FirstActive + 1) % Settings.MaxParticles;
                m_ActiveCount--;
            }
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            m_Effect.Parameters["gViewXf"].SetValue(view);
            m_Effect.Parameters["gProjXf"].SetValue(projection);
        }

        public void Draw(GameTime gameTime)
        {
            if (m_ActiveCount == 0)
                return;

            GraphicsDevice device = m_Owner.Game.GraphicsDevice;
            if (m_IsDirty)
            {
                m_VertexBuffer.SetData(m_Vertices, 0, m_Vertices.Length, SetDataOptions.Discard);
                m_IsDirty = false;
            }

            m_Effect.Parameters["gCurrentTime"].SetValue(m_CurrentTime);
            device.BlendState = BlendState.NonPremultiplied;
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.SetVertexBuffer(m_VertexBuffer);
            device.Indices = m_IndexBuffer;

            foreach (EffectPass pass in m_Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The live particles may wrap around the end of the ring: draw both runs.
                int firstRun = Math.Min(m_ActiveCount, Settings.MaxParticles - m_FirstActive);
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, m_FirstActive * 6, firstRun * 2);
                if (firstRun < m_ActiveCount)
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, (m_ActiveCount - firstRun) * 2);
            }

            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
        }
    }
}
