/*
 * A stationary enemy that sits against a solid tile, opens when the player is within ten tiles and
 * in the same corridor, fires one fireball at the player and then closes again. OnUpdate drives a
 * four-state cycle Closed → Opening → Open → Closing, advancing on timers and on the sprite's
 * current animation name. While closed it takes no damage; otherwise a hit starts either a flash
 * coroutine or the death coroutine, which spawns debris and may drop an item. After the world is
 * built it turns itself in 90° steps until its base rests on a static tile, rotating body, sprite,
 * light and launch offset about one stored tile center.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class FireBarnacle : Enemy, ITilesetPreparable, IWorldBuildPostProcessable
    {
        /// <summary>
        /// Seconds the barnacle stays shut before it may open; also reset by hits while closed and
        /// while the player is in another corridor.
        /// </summary>
        private const float CLOSED_TIME = 1f;
        /// <summary>
        /// Seconds it stays open after firing before it starts to close.
        /// </summary>
        private const float OPEN_TIME = 0.5f;
        /// <summary>
        /// Fireball speed in pixels per second; together with the range it sets each fireball's
        /// lifetime.
        /// </summary>
        private const float PROJECTILE_VELOCITY = 350f;

        /// <summary>
        /// The sprite and body sit 12 pixels below the tile's top-left; DoTilesetPreparation
        /// subtracts this again.
        /// </summary>
        private static readonly Vector2 SPRITE_OFFSET = new Vector2(0f, 12f);

        public enum EnemyState
        {
            Closed,
            Opening,
            Open,
            Closing
        }

        public EnemyState State;

        #region Coroutines

        private Coroutine c_Test;
        private Coroutine c_DamageSequence;
        private Coroutine c_DeathSequence;

        #endregion

        private LitSpriteComponent m_Sprite;
        private Entity2dComponent m_Entity;
        /// <summary>
        /// Counts down while closed and can go below zero while the player is out of range, so the
        /// barnacle opens as soon as the player comes within reach.
        /// </summary>
        private float m_ClosedTimer;
        private float m_OpenTimer;
        /// <summary>
        /// Pivot for every rotation; Vector2.Zero means not yet set, and only the first positioned
        /// SetWorldRectangle fills it.
        /// </summary>
        private Vector2 m_TileCenter;
        /// <summary>
        /// Muzzle point relative to the body, 32 pixels up when unrotated; it turns with the
        /// barnacle so the fireball and the light start from the same rotated point.
        /// </summary>
        private Vector2 m_LaunchOffset = new Vector2(0f, -32f);
        private Vector2 m_LaunchDirection;
        private GameStateComponent m_GameState;
        private PointSpriteLightComponent m_Light;
        /// <summary>
        /// Ten tiles: both the distance at which the barnacle opens and how far a fireball travels
        /// before it expires.
        /// </summary>
        private float PLAYER_MAX_DISTANCE = Tile.SIZE.X * 10f;

        public FireBarnacle(GameObject parent)
            : base(parent)
        {
            AddComponent(new UpdateableComponent(OnUpdate));

            Name = "FireBarnacle";
            m_ClosedTimer = CLOSED_TIME;
            Health = 30;
            IsMobile = false;

            m_GameState = this.GameState();

            #region Sprite Setup

            m_Sprite = SpriteBank.TakeLit("FireBarnacle");
            m_Sprite.UseCameraPositioning = true;
            m_Sprite.TopLeft = Vector2.Zero;
            m_Sprite.GroupId = 0;
            m_Sprite.Play("Idle");
            m_Sprite.FlipHorizontally = false;
            m_Sprite.FlipVertically = false;
            m_Sprite.Rotate90Clockwise = false;

            AddComponent(m_Sprite);

            #endregion

            #region Entity Setup

            m_Entity = new Entity2dComponent();
            m_Entity.IsStatic = false;
            m_Entity.Shape = new BoxShape2d(Vector2.Zero, new Vector2(32f, 38f));
            m_Entity.DefaultResponse = Collision2dResponse.BlockOther;
            // The sprite is moved with the body through this subscription, which Rotate90Clockwise
            // realigns after each turn.
            m_Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));
            m_Entity.PositionSubscribers[0].Owner = m_Entity;
            m_Entity.OnBeforeCollision = Entity_BeforeCollision;
            AddComponent(m_Entity);

            // One body both receives shots and deals contact damage.
            ShotTargetEntity = m_Entity;
            ContactDamageEntity = m_Entity;

            #endregion

            #region Light Setup

            m_Light = new PointSpriteLightComponent();
            m_Light.Color = new Vector4(1f, 0.4f, 0.4f, 1.8f);
            m_Light.Size = Tile.SIZE * 1.5f;
            m_Light.UseCameraPositioning = true;
            // Lit only from the start of opening until closing ends.
            m_Light.Visible = false;
            Add(m_Light);

            #endregion
        }

        #region Lifecycle/Framework Methods

        /// <summary>
        /// Returns true only when this hit kills the barnacle. While closed it loses no health and
        /// instead restarts the closed timer, so repeated hits keep it shut; e.g. health 30 hit for
        /// 10 while open leaves 20 and starts the flash sequence.
        /// </summary>
        public override bool DoDamage(int damage)
        {
            if (State == EnemyState.Closed)
            {
                m_ClosedTimer = CLOSED_TIME;
                return false;
            }

            Health -= damage;

            if (Health <= 0)
            {
                c_DeathSequence.Start();
            }
            else
            {
                c_DamageSequence.Start();
            }

            return Health <= 0;
        }

        /// <summary>
        /// Checks the neighbouring tile below, then left, then above, then right, rotating 90°
        /// clockwise before each new check and stopping at the first static tile; pos is moved back
        /// to the barnacle's own tile after each check. E.g. at tile (5,7) with nothing at (5,8)
        /// but a wall at (4,7), it rotates once and stops. With no solid neighbour it rotates four
        /// times and ends in its starting orientation.
        /// </summary>
        public void DoWorldBuildPostProcessing()
        {
            // orient the barnacle in such a way that it actually fires
            Room room = NearestObject<Room>();
            Point pos = room.GetTileGridPositionFromPixel(m_Entity.Position);
            pos.Y = pos.Y + 1;
            
            if (room.GetTile(pos) is StaticTile)
                return;

            pos.Y = pos.Y - 1;
            Rotate90Clockwise();

            pos.X = pos.X - 1;
            if (room.GetTile(pos) is StaticTile)
                return;

            pos.X = pos.X + 1;
            Rotate90Clockwise();

            pos.Y = pos.Y - 1;
            if (room.GetTile(pos) is StaticTile)
                return;

            pos.Y = pos.Y + 1;
            Rotate90Clockwise();

            pos.X = pos.X + 1;
            if (room.GetTile(pos) is StaticTile)
                return;

            pos.X = pos.X - 1;
            Rotate90Clockwise();
        }

        #endregion

        #region Lifecycle Methods

        /// <summary>
        /// Advances the state machine once per frame using that frame's elapsed seconds.
        /// </summary>
        private void OnUpdate(GameTime gameTime)
        {
            float dt = gameTime.Dt();

            switch (State)
            {
                #region Closed

                case EnemyState.Closed:

                    float distance = (m_GameState.Player.Position - m_Entity.Position).Length();
                    Room playerRoom = m_GameState.World.GetRoomFromPixel(m_GameState.Player.Position);
                    Room myRoom = m_GameState.World.GetRoomFromPixel(m_Entity.Position);

                    // A null player room skips this check; otherwise a player in another corridor
                    // keeps the barnacle shut with a full timer.
                    if (playerRoom != null && !playerRoom.IsSameCorridor(myRoom))
                    {
                        m_ClosedTimer = CLOSED_TIME;
                        break;
                    }

                    if (m_ClosedTimer <= 0f && distance <= PLAYER_MAX_DISTANCE)
                    {
                        State = EnemyState.Opening;
                        m_Sprite.RewindAndPlay("StalkRaise", "Raised");
                        SoundBank.Play("BarnacleOpen");
                        m_Light.Visible = true;
                        break;
                    }

                    m_ClosedTimer -= dt;

                    break;

                #endregion

                #region Opening

                case EnemyState.Opening:

                    // Fires once, on the first frame after the raise animation is no longer the
                    // current one.
                    if (m_Sprite.CurrentAnimation.Name != "StalkRaise")
                    {
                        State = EnemyState.Open;
                        m_OpenTimer = OPEN_TIME;

                        Vector2 launchFrom = m_Entity.Position + m_LaunchOffset;
                        m_LaunchDirection = m_GameState.Player.EnemyAimTarget - launchFrom;

                        // The aim point can coincide with the launch point; normalizing a zero
                        // vector gives NaN components, so it aims right instead.
                        if (m_LaunchDirection.LengthSquared() == 0f)
                        {
                            m_LaunchDirection = Vector2.UnitX;
                        }

                        m_LaunchDirection.Normalize();

                        MiniFireball miniFireball = ObjectPool.Take<MiniFireball>();
                        miniFireball.Entity.Position = launchFrom;
                        miniFireball.Entity.Velocity = m_LaunchDirection * PROJECTILE_VELOCITY;
                        // Lifetime is range over speed, e.g. 640 pixels at 350 pixels per second
                        // is about 1.83 seconds, so the fireball expires near the edge of the
                        // trigger range.
                        miniFireball.TimeLimit = PLAYER_MAX_DISTANCE / PROJECTILE_VELOCITY;
                        Parent.Add(miniFireball);

                        SoundBank.Play("BarnacleShot");
                    }

                    break;

                #endregion

                #region Open

                case EnemyState.Open:

                    // Counts down OPEN_TIME, then starts the lowering animation and moves to
                    // Closing.
                    if (m_OpenTimer <= 0f)
                    {
                        m_Sprite.RewindAndPlay("StalkLower", "Idle");
                        State = EnemyState.Closing;
                    }
                    else
                    {
                        m_OpenTimer -= dt;
                    }

                    break;

                #endregion

                #region Closing

                case EnemyState.Closing:

                    // Closed again once the lowering animation is no longer current, with a full
                    // closed timer and the light off.
                    if (m_Sprite.CurrentAnimation.Name != "StalkLower")
                    {
                        State = EnemyState.Closed;
                        m_ClosedTimer = CLOSED_TIME;
                        m_Light.Visible = false;
                    }

                    break;

                #endregion
            }
        }

        /// <summary>
        /// Projectiles pass through a closed barnacle; anything else, and any projectile while it
        /// is not closed, is blocked.
        /// </summary>
        private void Entity_BeforeCollision(BeforeCollision2dEventArgs e)
        {
            if (e.OtherEntity.Owner is Projectile && State == EnemyState.Closed)
            {
                e.Response = Collision2dResponse.PassThrough;
            }
            else
            {
                e.Response = Collision2dResponse.BlockOther;
            }
        }

        #endregion

        #region Coroutine Steps

        /// <summary>
        /// Flips the sprite vertically every 30 frames for as long as the coroutine runs.
        /// </summary>
        private Command Test(int step)
        {
            switch (step)
            {
                case 0:
                    m_Sprite.FlipVertically = !m_Sprite.FlipVertically;
                    return Command.WaitFrames(30);

                default:
                    return Command.Loop();
            }
        }

        /// <summary>
        /// Shows the sprite as a silhouette in the damage colour in draw group 2 with three blood
        /// splats for 4 frames, then restores white tint, normal drawing and group 0.
        /// </summary>
        private Command DamageSequence(int step)
        {
            switch (step)
            {
                case 0:
                    m_Sprite.Tint = DAMAGE_COLOR;
                    m_Sprite.DrawSillhouetteOnly = true;
                    m_Sprite.GroupId = 2;
                    SoundBank.Play("CrawlerHit");

                    for (int i = 0; i < 3; i++)
                    {
                        BloodParticle1 blood = ObjectPool.Take<BloodParticle1>();
                        Parent.Add(blood);
                        blood.Color = new Vector4(1f, 0.5f, 0.5f, 1f);
                        blood.DoSmallSplatParticle(m_Entity.Position);
                    }

                    return Command.WaitFrames(4);

                default:
                    m_Sprite.Tint = Color.White.ToVector4();
                    m_Sprite.DrawSillhouetteOnly = false;
                    m_Sprite.GroupId = 0;
                    return Command.Stop();
            }
        }

        /// <summary>
        /// Runs once: spawns 20 chunks, 10 blood particles and a death light at the body, possibly
        /// an item, then returns the sprite to the bank and removes the barnacle, so the sprite
        /// must not be used after this step.
        /// </summary>
        private Command DeathSequence(int step)
        {
            switch (step)
            {
                case 0:
                    SoundBank.Play("CrawlerDie");
                    m_Sprite.Tint = Color.White.ToVector4();
                    m_Sprite.DrawSillhouetteOnly = false;

                    #region Chunks

                    for (int i = 0; i < 20; i++)
                    {
                        EnemyChunk chunk = ObjectPool.Take<EnemyChunk>();
                        Parent.Add(chunk);
                        chunk.SetSprite(m_Sprite.Name);
                        chunk.RandomizeFromPosition(m_Entity.Position);
                    }

                    #endregion

                    #region Particles

                    for (int i = 0; i < 10; i++)
                    {
                        BloodParticle1 blood = ObjectPool.Take<BloodParticle1>();
                        Parent.Add(blood);
                        blood.Color = new Vector4(1f, 0.5f, 0.5f, 1f);
                        blood.DoSmallSplatParticle(m_Entity.Position);
                    }

                    #endregion

                    #region Light

                    DieLight dieLight = ObjectPool.Take<DieLight>();
                    dieLight.Position = m_Entity.Position;
                    Parent.Add(dieLight);

                    #endregion

                    #region Item Drop

                    // The ammo roll comes first, so the chances are 2.5% ammo, 0.975 × 30% =
                    // 29.25% energy and 68.25% nothing.
                    if (RandomUtilities.PercentChance(2.5))
                    {
                        ItemDrop<AmmoReplicator> drop = ObjectPool.Take<ItemDrop<AmmoReplicator>>();
                        drop.Entity.Position = m_Entity.Position;
                        Parent.Add(drop);
                    }
                    else if (RandomUtilities.PercentChance(30.0))
                    {
                        ItemDrop<EnergyCharge> drop = ObjectPool.Take<ItemDrop<EnergyCharge>>();
                        drop.Entity.Position = m_Entity.Position;
                        Parent.Add(drop);
                    }
                    
                    #endregion

                    SpriteBank.GiveBack(m_Sprite);
                    Remove();

                    return Command.Stop();

                default:
                    return Command.Stop();
            }
        }

        #endregion

        #region GetWorldRectangle(), SetWorldRectangle(), & Rotate90Clockwise() Overrides

        /// <summary>
        /// The reported rectangle is the sprite's, which sits 12 pixels below the tile.
        /// </summary>
        public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            m_Sprite.GetWorldRectangle(out topLeft, out size);
        }

        public override void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            base.SetWorldRectangle(topLeft, size);

            // A call with only a size leaves every position unchanged.
            if (topLeft == null)
                return;

            m_Sprite.SetWorldRectangle(topLeft + SPRITE_OFFSET, size);
            // Body center is the tile center plus the sprite offset, e.g. (16, 28) for a 32-pixel
            // tile at (0, 0).
            Vector2 entityOffset = Tile.SIZE / 2f + SPRITE_OFFSET;
            m_Entity.Position = topLeft.Value + entityOffset;
            m_Light.Center = m_Entity.Position + m_LaunchOffset;

            // Only the first placement fixes the pivot, so later moves do not shift the point
            // rotations turn about; subtracting one pixel centers it on the tile's pixel range,
            // e.g. (15.5, 15.5) for a 32-pixel tile at (0, 0).
            if (topLeft != null && m_TileCenter == Vector2.Zero)
            {
                m_TileCenter = topLeft.Value + (Tile.SIZE - new Vector2(1f, 1f)) / 2f;
            }
        }

        /// <summary>
        /// Always positioned relative to the camera, whatever the base class would report.
        /// </summary>
        public override bool UseCameraPositioning
        {
            get { return true; }
        }

        #endregion

        #region ITilesetPreparable Members

        /// <summary>
        /// Readies the barnacle to be drawn into a generated tileset: its sprite moves to that draw
        /// group, unshifted and without camera positioning, and its collisions and updates stop.
        /// </summary>
        public void DoTilesetPreparation()
        {
            m_Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
            m_Sprite.UseCameraPositioning = false;
            m_Sprite.TopLeft -= SPRITE_OFFSET;
            m_Entity.IsEnabled = false;
            Find<UpdateableComponent>().IsActive = false;
        }

        #endregion

        /// <summary>
        /// Turns body, sprite and light about the tile center and the launch offset about the
        /// origin, then puts the light back at the rotated muzzle and realigns the sprite to the
        /// body.
        /// </summary>
        private void Rotate90Clockwise()
        {
            GeometryUtilities.Rotate90Clockwise(m_Entity, m_TileCenter);
            GeometryUtilities.Rotate90Clockwise(m_Sprite, m_TileCenter);
            GeometryUtilities.Rotate90Clockwise(m_Light, m_TileCenter);
            GeometryUtilities.Rotate90Clockwise(ref m_LaunchOffset, Vector2.Zero);
            m_Light.Center = m_Entity.Position + m_LaunchOffset;
            m_Entity.SetSubscribersToCurrentAlignment();
        }
    }
}
