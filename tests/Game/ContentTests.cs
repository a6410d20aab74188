/*
 * Loads game content through the shared game's root content manager and checks that sprite sheets,
 * effects and the blur pass behave as the game's code expects. It also runs every effect
 * description's shaders through the external glslangValidator tool. The class is in the xUnit
 * "Game" collection, so it shares one GameFixture and its running game with the other test classes
 * there, and those classes are not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class ContentTests
    {
        private readonly GameFixture m_Fixture;

        public ContentTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void SpriteSheetsFindFramesByNameAndIndexAndRefuseUnknownNames()
        {
            var sheet = m_Fixture.Game.RootGameObject.Content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups");

            // "ItemPickups_0001" is expected at x 64 in the top row, one 64-pixel frame right of
            // the origin, so a change to the sheet's layout or frame size fails here.
            Assert.Equal(new Rectangle(64, 0, 64, 64), sheet.SourceRectangle("ItemPickups_0001"));
            // Looking a frame up by name must give the same rectangle as looking it up by the
            // index GetIndex returns for that name.
            Assert.Equal(sheet.SourceRectangle("EnergyTank"), sheet.SourceRectangle(sheet.GetIndex("EnergyTank")));
            Assert.Equal(512, sheet.Texture.Width);
            // ThrowsAny accepts any exception type, so the test requires a throw for an unknown
            // name and for null without fixing which exception.
            Assert.ThrowsAny<Exception>(() => sheet.GetIndex("NoSuchFrame"));
            Assert.ThrowsAny<Exception>(() => sheet.GetIndex(null));
            // A normal map sheet repeats the colour sheet's frames over its own texture.
            var normals = m_Fixture.Game.RootGameObject.Content.Load<SpriteSheet>("Content/SpriteSheets/ItemPickups_NRM");
            // Equal rectangles let one source rectangle sample both the colour sheet and the
            // normal sheet, while NotSame shows that each sheet loads its own texture.
            Assert.Equal(sheet.SourceRectangle("EnergyTank"), normals.SourceRectangle("EnergyTank"));
            Assert.NotSame(sheet.Texture, normals.Texture);
        }

        [Fact]
        public void EveryEffectLoadsWithTheParametersItsCallersSet()
        {
            // Maps each effect path, relative to GameFrameworkContent/Effects, to the parameter
            // names its callers set, so renaming a shader parameter without updating its callers
            // fails here.
            var expected = new Dictionary<string, string[]>
            {
                { "Post/Copy", new[] { "gDiscardAlpha" } },
                { "Post/LitSprite", new[] { "gSillhouetteOnly", "gSpecularTex", "gNormalScale" } },
                { "Post/LitSpriteDirectionalLight", new[] { "gDiffuseTex", "gNormalTex", "gLightDirection", "gLightColor", "gAmbientColor" } },
                { "Post/LitSpritePointLight", new[] { "gDiffuseTex", "gNormalTex", "gLightDirectionTex", "gLightIntensityTex", "gLightColor", "gLightPositionTopLeft", "gLightSize" } },
                { "Post/GaussianBlur", new[] { "gSampleOffsets", "gSampleWeights" } },
                { "Post/Wiggle", new[] { "gTimer", "gRepeatFactor", "gSpeed", "gAmplitude" } },
                { "Post/DropShadow", new[] { "gResolution" } },
                { "SkyCube", new[] { "gViewProjXf", "gCubeTex", "gTint" } },
            };
            var keys = new HashSet<string>();
            foreach (var effect in expected)
            {
                var loaded = m_Fixture.Game.RootGameObject.Content.Load<Effect>("GameFrameworkContent/Effects/" + effect.Key);
                // The parameter collection's string indexer gives null for an unknown name, so a
                // missing parameter fails with both the effect and the parameter named in the
                // message.
                foreach (string parameter in effect.Value)
                    Assert.True(loaded.Parameters[parameter] != null, effect.Key + " lacks " + parameter);
            }
            var litSprite = m_Fixture.Game.RootGameObject.Content.Load<Effect>("GameFrameworkContent/Effects/Post/LitSprite");
            // The Techniques indexer also yields null when a name is absent, so these checks show
            // that LitSprite offers both techniques.
            Assert.NotNull(litSprite.Techniques["Diffuse"]);
            Assert.NotNull(litSprite.Techniques["NormalSpecular"]);
            // Effects are cached by key, so two effects must never share one.
            var copy = m_Fixture.Game.RootGameObject.Content.Load<Effect>("GameFrameworkContent/Effects/Post/Copy");
            Assert.Null(copy.Techniques["Diffuse"]);
        }

        [Fact]
        public void TheBlurKeepsAUniformImagesBrightness()
        {
            GraphicsDevice graphics = m_Fixture.Game.GraphicsDevice;
            // A pass reads one target and writes another, so scratch holds the horizontal result
            // between the two passes.
            var image = new RenderTarget2D(graphics, 64, 64);
            var scratch = new RenderTarget2D(graphics, 64, 64);
            graphics.SetRenderTarget(image);
            // A uniform mid-grey of 128 shows any drift, such as blur weights that don't sum to
            // one or edges that darken.
            graphics.Clear(new Color(128, 128, 128));
            BlurPostProcess blur = m_Fixture.Game.RenderManager.BlurPostProcess;
            blur.SetBlurRadius(4);
            blur.ApplyHorizontalPass(image, scratch);
            // The image goes into scratch horizontally and then back into image vertically, so the
            // final result ends up in image.
            blur.ApplyVerticalPass(scratch, image);
            // The target is unbound before GetData because a render target can't be read while it
            // is set on the device.
            graphics.SetRenderTarget(null);
            var pixels = new Color[64 * 64];
            image.GetData(pixels);
            // Both targets are disposed before the assertion, so a failing check doesn't leave
            // them alive.
            image.Dispose();
            scratch.Dispose();
            // The range 124 to 132 allows four levels either way of 128.
            Assert.All(pixels, pixel => Assert.InRange(pixel.R, 124, 132));
        }

        [Fact]
        public void EveryShaderCompilesAsGlsl110()
        {
            // The framework project that holds the .effect descriptions is expected four levels up
            // from the test binaries' directory.
            string effects = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../001_TalneTixGameFramework"));
            string[] descriptions = Directory.GetFiles(effects, "*.effect", SearchOption.AllDirectories);
            // Without this check, a wrong path would leave the loop with nothing to check and the
            // test would pass.
            Assert.NotEmpty(descriptions);
            foreach (string description in descriptions)
            {
                foreach (var shader in XnbBuilder.EffectWriter.Parse(description).Shaders)
                {
                    // A fresh GUID name keeps runs from colliding, and the validator picks the
                    // shader stage from the .vert or .frag extension.
                    string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (shader.IsVertex ? ".vert" : ".frag"));
                    // GLSL 1.10 is forced by putting its version line in front of the shader's
                    // source.
                    File.WriteAllText(file, "#version 110\n" + shader.Glsl);
                    var check = Process.Start(new ProcessStartInfo("glslangValidator", "\"" + file + "\"") { RedirectStandardOutput = true });
                    // Standard output is read to the end before waiting, so a validator that fills
                    // the redirected pipe can't block WaitForExit.
                    string output = check.StandardOutput.ReadToEnd();
                    check.WaitForExit();
                    // The temp file is deleted before the assertion, so a failure leaves no file
                    // behind.
                    File.Delete(file);
                    // A non-zero exit code fails the test with the description path, the shader's
                    // own file name and the validator's output.
                    Assert.True(check.ExitCode == 0, description + " " + shader.File + ":\n" + output);
                }
            }
        }
    }
}
