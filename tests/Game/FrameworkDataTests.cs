/*
 * Builds materials, light and HDR settings, and a particle bank from Data/Framework.xml in the
 * test output folder, each through the loader a game would use, and checks the values it reads.
 * Objects that need an owner hang on a fresh GameObject under the shared root that each test
 * removes at the end.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    /// <summary>
    /// The framework's XML-driven parts, read from one file the way a game reads each of them.
    /// </summary>
    [Collection("Game")]
    public class FrameworkDataTests
    {
        private readonly GameFixture m_Fixture;
        /// <summary>
        /// All three tests read this one file, and each reads only its own part of it.
        /// </summary>
        private readonly string m_Path = Path.Combine(AppContext.BaseDirectory, "Data", "Framework.xml");

        public FrameworkDataTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void MaterialsAreBuiltFromTheirShaderNamesAndOptions()
        {
            var owner = new GameObject("Materials", m_Fixture.Game.RootGameObject);
            var materials = new MaterialSetComponent(owner, m_Path);

            // Stone must load as a TexShad with group 2, no shadow casting, specular power 20 and
            // a tint of (1, 0.5, 0.25, 1).
            var stone = Assert.IsType<TexShad>(materials["Stone"]);
            Assert.Equal(2, stone.GroupId);
            Assert.False(stone.CastsShadows);
            Assert.Equal(20f, stone.SpecularPower);
            Assert.Equal(new Vector4(1, 0.5f, 0.25f, 1), stone.GetTint());
            Assert.NotNull(stone.Shader.Techniques["HardwareInstancing"]);
            // IsType checks the exact type, so Glow must be a plain Material and not a subclass.
            Assert.IsType<Material>(materials["Glow"]);
            owner.Remove();
        }

        [Fact]
        public void LightAndHdrSettingsFillTheExistingLights()
        {
            var lights = new LightingParameters
            {
                Ambient = new AmbientLightComponent(),
                Directional = new DirectionalLightComponent(),
            };
            // Load writes into the components already held by lights instead of making new ones.
            LightSettingsLoader.Load(m_Path, lights);
            Assert.Equal(new Vector4(0.1f, 0.2f, 0.3f, 1), lights.Ambient.Color);
            Assert.Equal(-Vector3.UnitY, lights.Directional.Direction);

            // Hung under the shared root with the game's sprite batch, then filled from the same
            // file.
            var hdr = new HdrPostProcess(m_Fixture.Game.RootGameObject, m_Fixture.Game.RenderManager.SpriteBatch);
            hdr.LoadSettingsFromFile(m_Path);
            Assert.Equal(0.7f, hdr.BloomThreshold);
            Assert.Equal(0.25f, hdr.MiddleGrey);
            Assert.Equal(2.0f, hdr.MaxLuminance);
        }

        [Fact]
        public void ParticleActionsEmitIntoTheirSystems()
        {
            var owner = new GameObject("Particles", m_Fixture.Game.RootGameObject);
            var bank = new ParticleBankComponent(owner, m_Path);

            Particle3DSample.ParticleSystem dust = bank.Systems["Dust"];
            // Dust holds at most 2 particles and falls along -Y.
            Assert.Equal(2, dust.Settings.MaxParticles);
            Assert.Equal(new Vector3(0, -1, 0), dust.Settings.Gravity);
            // Kick has exactly one step, an emit of 3 particles into that same Dust instance.
            var emit = Assert.IsType<ParticleEmitStep>(Assert.Single(bank["Kick"].Steps));
            Assert.Same(dust, emit.ParticleSystem);
            Assert.Equal(3, emit.EmitCount);
            // Emitting more particles than the system holds does not overrun it.
            bank["Kick"].Do(Vector3.Zero, Vector3.Zero);
            // Getting here without an exception is the check, and removing owner then drops the
            // bank.
            owner.Remove();
        }
    }
}
