/*
 * Checks the framework's 3D model code on the shared game: skinned posing, instanced-model sorting
 * and scene extents, shadow cascade setup, and the instance vertex buffer's growth, tint and
 * ordering. Materials come from the same Framework.xml the data tests read, and each test that
 * builds them removes the GameObject they hang on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class ModelTests
    {
        private readonly GameFixture m_Fixture;

        public ModelTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void ASkinnedModelPosesItsBonesFromTheClipsKeyframes()
        {
            var skinned = new SkinnedModelComponent
            {
                Model = m_Fixture.Game.RootGameObject.Content.Load<Model>("GameFrameworkContent/Models/SkinnedBar"),
            };
            // Two bones: bone 0 is the root with parent -1, and bone 1 hangs off bone 0.
            Assert.Equal(new[] { -1, 0 }, skinned.AnimationData.SkeletonHierarchy);
            // The clip has to be loaded by name and played before AdvanceAnimation moves the pose.
            skinned.LoadAnimation("Wave");
            skinned.Play();

            // Half a second in, the upper bone leans 0.6 radians about its joint one unit up.
            skinned.AdvanceAnimation(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));

            Matrix[] skin = skinned.GetSkinTransforms();
            // The root bone stays unmoved.
            Assert.Equal(Matrix.Identity, skin[0]);
            // The upper bone's tip at (0, 2, 0), turned 0.6 rad about the joint at (0, 1, 0),
            // lands at (-sin 0.6, 1 + cos 0.6) ≈ (-0.565, 1.825), checked to three places.
            Vector3 top = Vector3.Transform(new Vector3(0, 2, 0), skin[1]);
            Assert.Equal(-(float)Math.Sin(0.6), top.X, 3);
            Assert.Equal(1 + (float)Math.Cos(0.6), top.Y, 3);
        }

        [Fact]
        public void AnInstancedSkinnedModelIsSortedAndTheSceneExtentsHoldOnlyTheModels()
        {
            var owner = new GameObject("Sorted", m_Fixture.Game.RootGameObject);
            var materials = new MaterialSetComponent(owner, System.IO.Path.Combine(AppContext.BaseDirectory, "Data", "Framework.xml"));
            // A model of its own, its tag still holding the animation data, out of the scene.
            var content = new Microsoft.Xna.Framework.Content.ContentManager(m_Fixture.Game.Services, "");
            // The instance has no parent, so it stays out of the scene.
            var instance = new GameObject("Instance");
            instance.AddComponent(new PreTransformComponent(Matrix.CreateTranslation(50, 0, 0)));
            // content is a separate ContentManager with an empty root, so this model is a fresh
            // load rather than the game's cached copy.
            var component = new InstancedModelComponent { Model = content.Load<Model>("GameFrameworkContent/Models/SkinnedBar"), Material = materials["Stone"] };
            instance.AddComponent(component);

            var sorter = new ModelSortManager(m_Fixture.Game.RootGameObject);
            // The component goes in the first list, and the second list is empty.
            sorter.Sort(new List<FrameworkComponent> { component }, new List<FrameworkComponent>());
            BoundingBox extents = GeometryUtilities.GetExtents(sorter);
            Assert.Equal(1, sorter.InstancedModelBuffers[0].Count);
            // The model sits at X 50, so a minimum above 40 shows that nothing nearer the origin
            // widened the extents.
            Assert.True(extents.Min.X > 40, "the extents reach " + extents.Min.X);

            // More cascades on a second start than on the first.
            var shadows = new ShadowManager(m_Fixture.Game.RootGameObject);
            // Called first with one value and then with two, so the second call must rebuild to
            // two targets.
            shadows.InitializeShadows(5f);
            shadows.InitializeShadows(5f, 15f);
            Assert.Equal(2, shadows.ShadowTargets.Length);
            content.Dispose();
            owner.Remove();
        }

        [Fact]
        public void InstanceBuffersGrowTakeTheMaterialTintAndSortNearestFirst()
        {
            var owner = new GameObject("Instances", m_Fixture.Game.RootGameObject);
            var materials = new MaterialSetComponent(owner, System.IO.Path.Combine(AppContext.BaseDirectory, "Data", "Framework.xml"));
            var camera = new GameObject("Camera", owner);
            var view = new CameraComponent();
            // Places the camera at X 100.
            view.ViewInverse = Matrix.CreateTranslation(100, 0, 0);
            camera.AddComponent(view);
            // Saved so the shared game's camera can be restored at the end.
            GameObject previousCamera = m_Fixture.Game.RenderManager.ActiveCamera;
            m_Fixture.Game.RenderManager.ActiveCamera = camera;

            var buffer = new WrappedVertexBuffer(m_Fixture.Game, null, materials["Stone"], new ModelAndMaterial());
            for (int i = 0; i < 10; i++)
            {
                var instance = new GameObject("Instance", owner);
                instance.AddComponent(new PreTransformComponent(Matrix.CreateTranslation(i * 10, 0, 0)));
                // Instances sit at X 0, 10, …, 90; instance 0 has a zero tint and the rest have a
                // tint of one.
                var component = new InstancedModelComponent { Material = materials["Stone"], InstanceTint = i == 0 ? Vector4.Zero : Vector4.One };
                instance.AddComponent(component);
                buffer.Add(component);
            }
            DynamicVertexBuffer vertices = buffer.GetVertexBuffer();

            Assert.Equal(10, buffer.Count);
            // VertexCount may exceed 10, because the buffer only has to hold all the instances.
            Assert.True(vertices.VertexCount >= 10);
            // Nearest first: X 90 is 10 from the camera at X 100, so it comes first.
            Assert.Equal(new Vector3(90, 0, 0), buffer.Instances[0].Transform.Translation);
            // The last entry is X 0, instance 0, whose zero tint comes out as Stone's tint from
            // the file.
            Assert.Equal(new Vector4(1, 0.5f, 0.25f, 1), buffer.Instances[9].Tint);
            buffer.Dispose();
            // The shared game's previous camera is restored before owner and its camera object are
            // removed.
            m_Fixture.Game.RenderManager.ActiveCamera = previousCamera;
            owner.Remove();
        }
    }
}
