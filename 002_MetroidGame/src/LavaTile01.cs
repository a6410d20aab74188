/*
 * Implements a lava tile with a lit animated sprite, a pass-through collision box and an orange
 * point light. After the world is built, blend sprites are added below the tile and on any side
 * without a neighbouring lava tile. Each frame the tile tints itself and its blends from the
 * shared static FlickerIntensity and runs its smoke plume while the player overlaps it. It also
 * starts or stops the world's periodic lava damage. PlayerOverlapCount is static and shared by all
 * lava tiles, so sizzling and damage depend on the player touching any lava, not one tile.
 * DoTilesetPreparation turns off the runtime parts so the tile can be drawn into a generated
 * tileset.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using System;
using System.Collections.Generic;

namespace MetroidGame
{
    public class LavaTile01 : Tile, ITilesetPreparable, IWorldBuildPostProcessable
    {
        public LavaTile01(GameObject parent)
            : base(parent)
        {
            AddComponent(new UpdateableComponent(OnUpdate));

            m_Sprite = SpriteBank.TakeLit("LavaBlock");
            m_Sprite.UseCameraPositioning = true;
            m_Sprite.TopLeft = Vector2.Zero;
            m_Sprite.GroupId = 3;
            m_Sprite.Alpha = 0.97f;
            m_Sprite.Play("Default");
            AddComponent(m_Sprite);

            m_Entity = new Entity2dComponent();
            m_Entity.IsStatic = true;
            m_Entity.Shape = new BoxShape2d(Vector2.Zero, Tile.SIZE);
            m_Entity.DefaultResponse = Collision2dResponse.PassThrough;
            m_Entity.OnOverlapBegin = Entity_OverlapBegin;
            m_Entity.OnOverlapEnd = Entity_OverlapEnd;
            AddComponent(m_Entity);

            m_Light = new PointSpriteLightComponent();
            m_Light.UseCameraPositioning = true;
            // The light covers five tiles so its glow spills onto surrounding terrain.
            // UpdateLightPosition centres it on this tile.
            m_Light.Size = Tile.SIZE * 5;
            m_Light.Color = new Vector4(1, 0.2f, 0, 1.7f);
            AddComponent(m_Light);

            UpdateLightPosition();
        }

        /// <summary>
        /// The blend is drawn in group 1, under the main sprite's group 3, and copies its alpha and
        /// position before being shifted one tile in the given direction. Right and LowerRight
        /// reuse the left-facing art mirrored horizontally. Blends are kept in m_SideBlends so
        /// OnUpdate can flicker them along with the main sprite.
        /// </summary>
        public void AddSideBlend(FacingDirection direction)
        {
            var sprite = SpriteBank.TakeLit("LavaBlock");
            sprite.UseCameraPositioning = true;
            sprite.GroupId = 1;
            sprite.Alpha = m_Sprite.Alpha;
            sprite.TopLeft = m_Sprite.TopLeft;
            Add(sprite);
            m_SideBlends.Add(sprite);

            if (direction == FacingDirection.Left)
            {
                sprite.TopLeft.X -= Tile.SIZE.X;
                sprite.FlipHorizontally = false;
                sprite.Play("BlendSide");
            }
            else if (direction == FacingDirection.Right)
            {
                sprite.TopLeft.X += Tile.SIZE.X;
                sprite.FlipHorizontally = true;
                sprite.Play("BlendSide");
            }
            else if (direction == FacingDirection.Down)
            {
                sprite.TopLeft.Y += Tile.SIZE.Y;
                sprite.FlipHorizontally = false;
                sprite.Play("BlendBottom");
            }
            else if (direction == FacingDirection.LowerLeft)
            {
                sprite.TopLeft.X -= Tile.SIZE.X;
                sprite.TopLeft.Y += Tile.SIZE.Y;
                sprite.FlipHorizontally = false;
                sprite.Play("BlendCorner");
            }
            else if (direction == FacingDirection.LowerRight)
            {
                sprite.TopLeft.X += Tile.SIZE.X;
                sprite.TopLeft.Y += Tile.SIZE.Y;
                sprite.FlipHorizontally = true;
                sprite.Play("BlendCorner");
            }
        }

        /// <summary>
        /// Switches the sprite into the tileset-generation draw group and disables collision, the
        /// per-frame update and the light, leaving only the static image.
        /// </summary>
        public void DoTilesetPreparation()
        {
            m_Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
            m_Sprite.UseCameraPositioning = false;
            m_Entity.IsEnabled = false;
            Find<UpdateableComponent>().IsActive = false;
            m_Light.Visible = false;
        }

        public void DoWorldBuildPostProcessing()
        {
            // Edge blends are added only where the horizontal neighbour is not lava, so a run of
            // lava tiles blends only at its two ends. The bottom blend is added for every tile.
            if (!(GetNeighbor(-1, 0) is LavaTile01))
            {
                AddSideBlend(FacingDirection.Left);
                AddSideBlend(FacingDirection.LowerLeft);
            }

            if (!(GetNeighbor(1, 0) is LavaTile01))
            {
                AddSideBlend(FacingDirection.Right);
                AddSideBlend(FacingDirection.LowerRight);
            }

            AddSideBlend(FacingDirection.Down);
        }

        private Command SmokePlume(int step)
        {
            switch (step)
            {
                // Step 0 adds one smoke puff and waits five frames. Any later step returns
                // Command.Loop.
                case 0:
                    AddSmoke();

                    return Command.WaitFrames(5);

                default:
                    return Command.Loop();
            }
        }

        private void OnUpdate(GameTime gameTime)
        {
            // The light's alpha channel is replaced each frame, so the 1.7 set in the constructor
            // lasts only until the first update.
            m_Light.Color.W = FlickerIntensity;
            var brightness = FlickerIntensity / 2.6f;
            // The 0.2 power lifts low values toward 1. With FlickerIntensity 1.0, 1 / 2.6 = 0.385
            // becomes about 0.83. With 1.7, 0.654 becomes about 0.92.
            brightness = (float)Math.Pow(brightness, 0.2);
            m_Sprite.Tint.X = brightness;
            m_Sprite.Tint.Y = brightness;
            m_Sprite.Tint.Z = brightness;
            for (var index = 0; index < m_SideBlends.Count; index++)
            {
                m_SideBlends[index].Tint.X = brightness;
                m_SideBlends[index].Tint.Y = brightness;
                m_SideBlends[index].Tint.Z = brightness;
            }

            if (m_OverlappingPlayer)
            {
                c_SmokePlume.Start();
            }
            else
            {
                c_SmokePlume.Stop();
            }

            // The damage coroutine belongs to the world and the count is static, so one tile still
            // touched keeps damage running even when a tile the player just left stops its own
            // smoke.
            if (PlayerOverlapCount > 0 && !DebugSettings.PlayerInvincible)
            {
                m_GameState.World.c_PeriodicLavaDamage.StartOnNextFrame();
            }
            else
            {
                m_GameState.World.c_PeriodicLavaDamage.Stop();
            }
        }

        private void Entity_OverlapBegin(Entity2dComponent self, Entity2dComponent other)
        {
            // Overlap events can arrive when no game state is available, and then they are
            // ignored.
            if (this.GameState() == null)
                return;

            if (other == this.GameState().Player.Entity)
            {
                ++PlayerOverlapCount;
                m_OverlappingPlayer = true;

                // The sizzle and burst of eight puffs fire only when the shared count goes from 0
                // to 1. Stepping onto a second adjacent lava tile does not repeat them.
                if (PlayerOverlapCount == 1)
                {
                    SoundBank.Play("LavaSizzle");

                    for (var index = 0; index < 8; ++index)
                        AddSmoke();
                }
            }
        }

        private void Entity_OverlapEnd(Entity2dComponent self, Entity2dComponent other)
        {
            if (this.GameState() == null)
                return;

            if (other == this.GameState().Player.Entity)
            {
                --PlayerOverlapCount;
                m_OverlappingPlayer = false;
            }
        }

        private void UpdateLightPosition()
        {
            // The light is offset by half its extra size. A light five tiles wide starts two tiles
            // left of and two tiles above the sprite, which centres it.
            m_Light.TopLeft = m_Sprite.TopLeft - (m_Light.Size - Tile.SIZE) / 2;
        }

        private void AddSmoke()
        {
            var smoke = ObjectPool.Take<SmokePuff>();
            // The smoke is spawned at the player's horizontal position on the top edge of the
            // collision box, which is the lava surface.
            smoke.Position = new Vector2(m_GameState.Player.Entity.Shape.Position.X, m_Entity.Box.TopLeft.Y);
            smoke.AddRandomLavaSmoke(smoke.Position);
            Add(smoke);
        }

        public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            m_Sprite.GetWorldRectangle(out topLeft, out size);
        }

        public override void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            // The sprite and light always follow the new rectangle, but the collision box is
            // updated only when a top-left is given.
            m_Sprite.SetWorldRectangle(topLeft, size);
            UpdateLightPosition();

            if (topLeft == null)
                return;

            if (size == null)
                size = Tile.SIZE;
            // The box is moved down 16 pixels and shortened by 16, so the top strip of the tile
            // does not count as lava. For topLeft (32, 64) and the default size, the box starts at
            // (32, 80).
            m_Entity.Box.SetShapeFromPixelRectangle(topLeft.Value + Vector2.UnitY * 16f, size.Value - Vector2.UnitY * 16f);
        }

        public static float FlickerIntensity = 1.0f;
        public static float BoilSoundVolume = 0.0f;
        /// <summary>
        /// Incremented and decremented by every lava tile's overlap callbacks, so it counts the
        /// lava tiles the player currently touches.
        /// </summary>
        public static int PlayerOverlapCount = 0;

        public override bool UseCameraPositioning
        {
            get
            {
                return true;
            }
        }

        private Coroutine c_SmokePlume;
        private LitSpriteComponent m_Sprite;
        private Entity2dComponent m_Entity;
        private PointSpriteLightComponent m_Light;
        /// <summary>
        /// This is per tile and only controls this tile's smoke plume. It is cleared on overlap end
        /// regardless of the shared count.
        /// </summary>
        private bool m_OverlappingPlayer = false;
        private List<LitSpriteComponent> m_SideBlends = new List<LitSpriteComponent>();
    }
}
