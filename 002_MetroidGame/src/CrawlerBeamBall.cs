/*
 * Pooled projectile that moves along its velocity until it touches something, then hands its
 * movement to a CrawlHandler that steers it along the contacted surface. It fades as its elapsed
 * time nears DistanceLimit divided by Velocity, and at that point it returns itself to the object
 * pool. A static count shared by every ball plays "CrawlerBeamLoop" when the first live ball
 * initializes and stops it when the last live ball expires. Initialize builds the sprite, light
 * and handler only once for each pooled instance but resets state on every reuse. A flicker
 * coroutine, started in the constructor, redraws the sprite and light every two frames.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class CrawlerBeamBall : Projectile, IPooledObject
    {
        enum State
        {
            Floating, 
            Crawling
        }

        /// <summary>
        /// Set to Floating on every Initialize. It switches to Crawling on the first contact and
        /// never switches back during that lifetime.
        /// </summary>
        State m_State;

        SpriteComponent m_Sprite;
        PointSpriteLightComponent m_Light;
        SpriteSheet m_ProjectileSheet;



        Coroutine c_Flicker;

        /// <summary>
        /// Shared by all instances. Initialize increments it and expiry in OnUpdate decrements it,
        /// so it counts the balls currently out of the pool.
        /// </summary>
        static int m_BallsActive = 0;

        /// <summary>
        /// The amount of time this object has lived so far.
        /// </summary>
        float m_TimeElapsed = 0.0f;

        /// <summary>
        /// The maximum amount of distance, in world units, that this ball will travel before it 
        /// disappears.
        /// </summary>
        public float DistanceLimit = Tile.SIZE.X * 6.0f;

        /// <summary>
        /// Written each frame by OnUpdate and read by Flicker, which scales the light intensity by
        /// it.
        /// </summary>
        float m_Brightness = 1.0f;

        /// <summary>
        /// Created on the first Initialize and kept across pool reuses. CrawlDirection and Velocity
        /// read and write straight through to it, so they can only be used after Initialize has run
        /// once.
        /// </summary>
        CrawlHandler m_CrawlHandler;

        public CrawlHandler.Direction CrawlDirection
        {
            get
            {
                return m_CrawlHandler.CrawlDirection;
            }
            set
            {
                m_CrawlHandler.CrawlDirection = value;
            }
        }

        public float Velocity
        {
            get
            {
                return m_CrawlHandler.Velocity;
            }
            set
            {
                m_CrawlHandler.Velocity = value;
            }
        }





        public CrawlerBeamBall() : base()
        {
            // The flicker coroutine is started here, once per instance, and not in Initialize.
            c_Flicker.StartOnNextFrame();
        }

        

        public override void Initialize(GameObject temporaryParent)
        {
            base.Initialize(temporaryParent);

            // The sheet, sprite, light and handler are only created when null, so reusing a pooled
            // ball does not add duplicate components or subscriptions.
            if (m_ProjectileSheet == null)
            {
                m_ProjectileSheet =
                    temporaryParent.Content.Load<SpriteSheet>
                    ("Content/SpriteSheets/ProjectilesUnlit");
            }

            if (m_Sprite == null)
            {
                m_Sprite = new SpriteComponent();
                m_Sprite.CoordinateSystem = CoordinateSystem2d.WorldPixel;
                m_Sprite.GroupId = 4;
                m_Sprite.Size = new Vector2(64.0f, 64.0f);
                m_Sprite.SourceRectangle = 
                    m_ProjectileSheet.SourceRectangle("CrawlerBeam01");
                m_Sprite.Texture = m_ProjectileSheet.Texture;
                m_Sprite.Tint = new Vector4(Color.Cyan.ToVector3(), 1.0f);
                m_Sprite.UseCameraPositioning = true;
                Add(m_Sprite);

                // Moves the sprite with the collision entity. The light is hooked up the same way
                // below.
                Entity.PositionSubscribers.Add(
                    new PositionSubscription(m_Sprite));

                // The 44x44 collision box is smaller than the 64x64 sprite, so the glow can
                // overlap what the ball is touching.
                Entity.Box.Size = new Vector2(44.0f, 44.0f);
                // Solid things hold the ball, so their contact sides steer its crawl; enemies
                // that let projectiles through take overlap damage.
                Entity.DefaultResponse = Collision2dResponse.BlockSelf;
            }

            if ( m_Light == null ) 
            {
                m_Light = new PointSpriteLightComponent();
                m_Light.Color = new Vector4(Color.Cyan.ToVector3(), 6f);
                m_Light.Size = Tile.SIZE * 11.0f;
                m_Light.UseCameraPositioning = true;
                Add(m_Light);

                Entity.PositionSubscribers.Add(
                    new PositionSubscription(m_Light));
            }

            if ( m_CrawlHandler == null ) 
            {
                m_CrawlHandler = new CrawlHandler();
                m_CrawlHandler.Entity = Entity;
            }

            m_State = State.Floating;
            Name = "CrawlerBeamBall";

            // we have to reset this, since we are using an object pool
            m_TimeElapsed = 0.0f;

            m_BallsActive++;
            // Only the first live ball plays the loop, so overlapping balls don't start it again.
            if ( m_BallsActive == 1 ) 
            {
                temporaryParent.SoundBank.Play("CrawlerBeamLoop");
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // A ball with no parent is not in play, so it does no timing or movement.
            if (Parent == null)
            {
                return;
            }

            // The lifetime in seconds is the distance limit divided by speed. For example, a
            // 384-unit limit at Velocity 768 gives 0.5 s.
            if (m_TimeElapsed > DistanceLimit / Velocity) 
            {
                --m_BallsActive;
                // This tests below one rather than equal to zero, so the loop also stops if the
                // count has dropped below zero.
                if ( m_BallsActive < 1 ) 
                {
                    SoundBank.StopImmediately("CrawlerBeamLoop");
                }

                SoundBank.Play("CrawlerBeamEnd");
                ObjectPool.GiveBack(this);
            } 
            else 
            {
                m_TimeElapsed += gameTime.Dt();
            }

            float ratioTraveled = m_TimeElapsed / 
                (DistanceLimit / Velocity);
            ratioTraveled = MathHelper.Clamp(ratioTraveled, 0.0f, 1.0f);

            // The exponent 0.4 keeps the ball bright for most of its life and dims it fast near
            // the end. For example, ratio 0.5 gives 0.5^0.4 ≈ 0.76, and ratio 1 gives 0.
            m_Brightness = (float)Math.Pow(1.0f - ratioTraveled, 0.4);
            m_Sprite.Alpha = m_Brightness;

            switch (m_State)
            {
                case State.Floating:
                    // While floating, the crawl orientation is taken again each frame from the
                    // entity's current velocity.
                    m_CrawlHandler.OrientFromEntityVelocity();
                    if (Entity.Contacting.Any)
                    {
                        // We must have hit something while floating; start crawling the thing.
                        m_State = State.Crawling;
                        // The crawl handler runs on the same frame as the contact, so crawling
                        // starts without a one-frame gap.
                        m_CrawlHandler.Update(gameTime);
                    }
                    break;
                case State.Crawling:
                        // We're still crawling, update.
                        m_CrawlHandler.Update(gameTime);
                    break;
                default:
                    break;
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnOverlapPeriodic(AfterCollision2dEventArgs e)
        {
            // Only owners that are Enemy take damage. Any other overlapped entity is ignored.
            Enemy enemy = e.OtherEntity.Owner as Enemy;
            if (enemy != null)
            {
                enemy.DoDamage(Damage);
            }
        }

        private void RandomizeAnimation()
        {
            // Each case picks one of four sheet frames. The random flips and rotation below
            // multiply the visual variants.
            switch (RandomUtilities.Between(1, 4))
            {
                case 1:
                    m_Sprite.SourceRectangle =
                        m_ProjectileSheet.SourceRectangle("CrawlerBeam01");
                    break;
                case 2:
                    m_Sprite.SourceRectangle =
                        m_ProjectileSheet.SourceRectangle("CrawlerBeam02");
                    break;
                case 3:
                    m_Sprite.SourceRectangle =
                        m_ProjectileSheet.SourceRectangle("CrawlerBeam03");
                    break;
                case 4:
                    m_Sprite.SourceRectangle =
                        m_ProjectileSheet.SourceRectangle("CrawlerBeam04");
                    break;
                default:
                    break;
            }

            // Also, randomize horizontal and vertical flipping
            m_Sprite.FlipHorizontally = RandomUtilities.RandomBoolean();
            m_Sprite.FlipVertically = RandomUtilities.RandomBoolean();

            m_Sprite.Rotate90Clockwise = RandomUtilities.RandomBoolean();
        }

        /// <summary>
        /// Step 0 redraws the ball and waits two frames, and any later step loops back to step 0.
        /// For example, brightness 0.76 with a roll of 4.0 sets light intensity W to about 3.04, so
        /// the light fades along with the sprite.
        /// </summary>
        Command Flicker(int step)
        {
            switch (step)
            {
                case 0:
                    RandomizeAnimation();
                    m_Light.Color.W = RandomUtilities.Between(2.0f, 6.0f) 
                        * m_Brightness;
                    return Command.WaitFrames(2);
                default:
                    return Command.Loop();
            }
        }
    }
}
