/*
 * Drives the player character: it builds a lower-body sprite, an upper-body sprite two tiles
 * higher, a collision entity and a larger pass-through detector box, and each frame turns input
 * into motion, animation, sounds, interaction and weapon fire. HandleInput does almost all the
 * per-frame work. It reads keys and gamepad buttons, then runs the jump timer and gravity,
 * horizontal acceleration and clamping, animation choice, footsteps, door and crate opening,
 * muzzle placement and the wielded item's fire callbacks, in that order. OnUpdate watches the
 * shared game state for reaching the win room and for health running out. Enemy contact lowers
 * that shared health and starts a damage coroutine, which in turn starts a blinking invincibility
 * coroutine. Death disables input, counts the death in the saved state, spawns blood and returns
 * to the main menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame {
    public class Player : GameObject {
        /// <summary>
        /// The detector box starts at the hit box's top-left minus this offset and is larger by
        /// twice the offset. That extends it by one tile left and right and by half a tile above
        /// and below.
        /// </summary>
        private static readonly Vector2 DETECTOR_OFFSET = Tile.SIZE * new Vector2(1.0f, 0.5f);
        /// <summary>
        /// Muzzle offsets are added to the entity shape position. Negative Y is upward, since
        /// gravity is positive Y and jumps set a negative Y velocity.
        /// </summary>
        private static readonly Vector2 PROJECTILE_OFFSET_HIGH_LEFT = new Vector2(-60.0f, -40.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_HIGH_RIGHT = new Vector2(60.0f, -40.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_LEFT_RUNNING = new Vector2(-72.0f, -40.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_RIGHT_RUNNING = new Vector2(72.0f, -40.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_LOW_LEFT = new Vector2(-50.0f, -38.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_LOW_RIGHT = new Vector2(50.0f, -38.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_UP = new Vector2(-1.0f, -96.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_UP_RUNNING = new Vector2(-1.0f, -88.0f);
        private static readonly Vector2 PROJECTILE_OFFSET_DOWN = new Vector2(0.0f, 32.0f);
        /// <summary>
        /// Size of the player's collision box. Crouching moves its top edge by
        /// DUCKING_HIT_BOX_REDUCTION, and the uncrouch test compares against this height.
        /// </summary>
        private static readonly Vector2 HIT_BOX_SIZE = new Vector2(44.0f, 112.0f);

        /// <summary>
        /// Red tint applied together with silhouette-only drawing during the first 0.1 seconds of
        /// the damage sequence.
        /// </summary>
        private static readonly Vector4 DAMAGE_COLOR = new Vector4(1.0f, 0.2f, 0.2f, 1.0f);

        /// <summary>
        /// The footstep timer advances by elapsed time scaled by speed over GroundSpeedMax. At full
        /// speed a step plays about every 0.2 seconds; at half speed, about every 0.4 seconds.
        /// </summary>
        private const float FOOTSTEP_INTERVAL = 0.2f;

        private const float SPRITE_OFFSET_X         = 13.0f;

        /// <summary>
        /// Seconds the firing pose lingers after the fire key was last held, so short taps still
        /// show a shooting animation.
        /// </summary>
        private const float FIRE_POSE_TIME          = 0.2f;

        private const float DUCKING_HIT_BOX_REDUCTION = 56.0f;

        public Entity2dComponent Entity;
        public Entity2dComponent DetectorArea;

        /// <summary>
        /// Reads and writes the collision shape's position, so setting it moves the player's
        /// physics body directly.
        /// </summary>
        public Vector2 Position {
            get { return Entity.Shape.Position; }
            set { Entity.Shape.Position = value; }
        }

         /// <summary>
         /// Point 24 pixels above Position.
         /// </summary>
         public Vector2 EnemyAimTarget {
            get {
                return Position + new Vector2(0.0f, -24.0f);
            }
        }

        /// <summary>
        /// Movement tuning in pixels and seconds. The constructor calls SetQuickControls last,
        /// which overwrites all of these except AirAccelerationFirstStepFactor and
        /// VerticalSpeedMax.
        /// </summary>
        public float JumpVelocity               = 840.0f;
        public float JumpInterruptVelocity      = -370.0f;
        public float MinimumJumpTime            = 0.03f;
        public float MaximumJumpTime            = 0.25f;
        public float JumpInterruptibleTime      = 0.5f;
        public float GroundAcceleration         = 2300.0f;
        public float GroundDeceleration         = 7000.0f;
        public float AirAcceleration            = 2000.0f;
        public float AirAccelerationFirstStepFactor = 1.5f;
        public float AirDeceleration            = 1000.0f;
        public float GroundSpeedMax             = 550.0f;
        public float AirSpeedMax                = 550.0f;
        public float VerticalSpeedMax           = 2000.0f;
        public Vector2 Gravity                  = new Vector2(0.0f, 2300.0f);

        /// <summary>
        /// Latched once health reaches zero, so the death sequence is started only once.
        /// </summary>
        private bool m_IsDead;
        /// <summary>
        /// When false, HandleInput substitutes an empty input context: gravity, deceleration and
        /// clamping still run, but no keys act. Contact damage is also ignored while it is false.
        /// </summary>
        public bool InputEnabled = true;
        /// <summary>
        /// Overlapping door main entities and crate entities, filled and emptied by the detector's
        /// overlap callbacks and scanned when the open-door input is given.
        /// </summary>
        public List<Entity2dComponent> DetectedEntities = new List<Entity2dComponent>();

        /// <summary>
        /// Coroutines that step the DamageSequence, Invincibility and DeathSequence methods. A
        /// running invincibility coroutine is what blocks further contact damage.
        /// </summary>
        private Coroutine c_DamageSequence;
        private Coroutine c_Invincibility;
        private Coroutine c_DeathSequence;

        private SoundBankComponent      m_SoundBank;
        private LitSpriteComponent      m_Sprite;
        private LitSpriteComponent      m_UpperSprite;

        private PointSpriteLightComponent m_Light;

        private GameStateComponent      m_GameState;
        private SavedStateComponent     m_SavedState;

        private float                   m_FootstepTimer;
        /// <summary>
        /// Negative (-1) means no jump is in progress; zero or more is seconds since takeoff.
        /// </summary>
        private float                   m_JumpTimer     = -1.0f;
        /// <summary>
        /// Set only while the jump key is up, so holding the key cannot trigger a second jump on
        /// landing.
        /// </summary>
        private bool                    m_JumpKeyReset;

        /// <summary>
        /// Previous footstep sound index, so the random pick never repeats the same sample twice in
        /// a row.
        /// </summary>
        private int                     m_LastFootstepSound = (int)FootstepSoundIndex.Footstep01;

        private Text                    m_DebugText;

        /// <summary>
        /// Seconds until the wielded item may fire periodically again; it counts down in
        /// HandleInput.
        /// </summary>
        private float                   m_ProjectileCooldownTimer;

        private PositionSubscription    m_SpriteEntitySubscription;
        private PositionSubscription    m_UpperSpriteEntitySubscription;

        /// <summary>
        /// Fire key state from the previous frame, used to detect press and release edges.
        /// </summary>
        private bool                    m_LastFireKeyState;

        private float                   m_FirePoseTimer;

        /// <summary>
        /// A single args object reused every frame and refilled with time, muzzle position and
        /// direction before any fire callback.
        /// </summary>
        private FireEventArgs m_FireEventArgs = new FireEventArgs();

        public Player( GameObject parent )
            : base( "Player", parent ) {
            AddComponent( new InputHandlerComponent( HandleInput ) );
            AddComponent( new UpdateableComponent( OnUpdate ) );

            m_GameState = this.GameState();
            m_GameState.Player = this;

            m_SavedState = this.SavedState();

            m_SoundBank = Nearest<SoundBankComponent>();

            // Both sprites come from the nearest sprite bank under the same name and share group
            // 2. The upper one lives on its own child object and is shown only for upward-aiming
            // poses.
            m_Sprite = Nearest<SpriteBankComponent>().TakeLit( "Player" );
            m_Sprite.TopLeft = new Vector2( 256.0f, 256.0f ) + World.TOP_LEFT;
            m_Sprite.Play( "Idle" );
            m_Sprite.GroupId = 2;
            AddComponent( m_Sprite );

            var upperSpriteRoot = new GameObject( "UpperSprite", this );
            m_UpperSprite = Nearest<SpriteBankComponent>().TakeLit( "Player" );
            m_UpperSprite.TopLeft = m_Sprite.TopLeft - new Vector2( 0.0f, Tile.SIZE.Y * 2.0f );
            m_UpperSprite.GroupId = 2;
            m_UpperSprite.Play( "UpwardsShot2" );
            upperSpriteRoot.AddComponent( m_UpperSprite );

            var hitBoxSize = HIT_BOX_SIZE;
            // UseGravity is false because HandleInput adds Gravity to the velocity itself, so the
            // jump can hold a fixed rising speed.
            Entity = new Entity2dComponent {
                IsStatic = false,
                OnlyInteractWithStatic = false,
                Shape = new BoxShape2d( m_Sprite.TopLeft, hitBoxSize  ),
                OnOverlapping = Entity_OnOverlapping,
                Velocity = Vector2.Zero,
                UseGravity = false
            };

            // Positions the sprite so its bottom edge sits one pixel below the hit box bottom. For
            // a 128-pixel-tall sprite and the 112 hit box, Y = -64 - 8 + 1 = -71. The sprite
            // bottom is then center + 57, against the box bottom at center + 56. HandleInput
            // rewrites the X part every frame.
            m_SpriteEntitySubscription = new PositionSubscription( m_Sprite ) {
                OffsetFromEntityCenter = new Vector2( -m_Sprite.Size.X * 0.5f, -m_Sprite.Size.Y * 0.5f - ((m_Sprite.Size.Y - hitBoxSize.Y) * 0.5f ) + 1.0f )
            };

            // The upper sprite follows the same offset shifted up two tiles, matching its initial
            // placement above.
            m_UpperSpriteEntitySubscription = new PositionSubscription( m_UpperSprite ) {
                OffsetFromEntityCenter = m_SpriteEntitySubscription.OffsetFromEntityCenter - new Vector2( 0.0f, Tile.SIZE.Y * 2.0f )
            };

            // Both subscriptions move the sprites whenever the entity moves, and
            // SetSubscribersToCurrentAlignment realigns them after the box is resized for
            // crouching.
            Entity.PositionSubscribers.Add( m_SpriteEntitySubscription );
            Entity.PositionSubscribers.Add( m_UpperSpriteEntitySubscription );

            AddComponent( Entity );

            // Pass-through response lets this box report overlaps with doors and crates without
            // blocking movement.
            DetectorArea = new Entity2dComponent {
                DefaultResponse = Collision2dResponse.PassThrough,
                IsStatic = false,
                OnlyInteractWithStatic = false,
                OnOverlapBegin = DetectorArea_OverlapBegin,
                OnOverlapEnd = DetectorArea_OverlapEnd,
                Shape = new BoxShape2d( m_Sprite.TopLeft - DETECTOR_OFFSET, hitBoxSize + DETECTOR_OFFSET * 2.0f ),
                Velocity = Vector2.Zero,
                UseGravity = false
            };
            AddComponent( DetectorArea );
            
            m_Light = new PointSpriteLightComponent();
            m_Light.UseCameraPositioning = true;
            m_Light.Size = Tile.SIZE * 11.0f;
            m_Light.Color = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );

            // Unflipped sprite art faces left, so facing right means FlipHorizontally is true.
            FaceRight();

            m_DebugText = new Text( this );
            m_DebugText.C.Position = new Vector2( 0.05f, 0.95f );
            m_DebugText.C.IsShadowed = true;
            m_DebugText.C.Size = 0.03f;
            m_DebugText.C.TextBuilder.Append( "" );

          // Runs last so its values replace the field initializers above.
          SetQuickControls();
        }

        public void FaceLeft() {
            m_Sprite.FlipHorizontally = false;
            m_UpperSprite.FlipHorizontally = false;
        }
         
        public void FaceRight() {
            m_Sprite.FlipHorizontally = true;
            m_UpperSprite.FlipHorizontally = true;
        }

        public bool IsFacingLeft() {
            return !m_Sprite.FlipHorizontally;
        }

        public bool IsFacingRight() {
            return m_Sprite.FlipHorizontally;
        }

        public bool IsAirborne() {
            return !IsOnGround();
        }

        public bool IsOnGround() {
            return Entity.Contacting.Bottom;
        }

        /// <summary>
        /// True even when pushing into a wall with nonzero velocity; callers that care check
        /// Contacting.Left or Right separately.
        /// </summary>
        public bool IsRunning() {
            return IsOnGround() && Entity.Velocity.X != 0.0f;
        }

        public void Hide() {
            m_Sprite.Visible = false;
            m_UpperSprite.Visible = false;
        }

        public void Show() {
            m_Sprite.Visible = true;
            m_UpperSprite.Visible = true;
        }

        public Vector2 GetFootPosition() {
            // Horizontal position of the entity combined with the bottom edge of its box.
            return new Vector2( Entity.Position.X, Entity.Box.BottomRight.Y );
        }

        public void DoFootstepSmokePuffs( int count ) {
        }

        public void SetQuickControls() {
            JumpVelocity = 800.0f;
            JumpInterruptVelocity = -266.0f;
            MinimumJumpTime = 0.06f;
            MaximumJumpTime = 0.28f;
            JumpInterruptibleTime = 0.75f;
            GroundAcceleration = 1600.0f;
            GroundDeceleration = 7000.0f;
            AirAcceleration = 1800.0f;
            AirDeceleration = 1300.0f;
            GroundSpeedMax = 550.0f;
            AirSpeedMax = 555.0f;
            Gravity = new Vector2( 0.0f, 2667.0f );
        }

        private void HandleInput( InputContext inputContext ) {
            // Elapsed time is read before the context may be replaced by InputContext.Empty, so
            // physics still advances while input is disabled.
            float elapsedSeconds = (float)inputContext.CurrentGameTime.ElapsedGameTime.TotalSeconds;

            if( !InputEnabled ) {
                inputContext = InputContext.Empty;
            }
            
            // Hidden by default each frame; only the upward-aim branches below show it again.
            m_UpperSprite.Visible = false;

            var wantsUpAim = inputContext.IsDown( Keys.W ) ||inputContext.IsDown( Keys.Up ) || inputContext.IsDown( Buttons.DPadUp ) || inputContext.IsDown( Buttons.LeftThumbstickUp );
            var wantsDownAim = inputContext.IsDown( Keys.S ) || inputContext.IsDown( Keys.Down ) || inputContext.IsDown( Buttons.DPadDown ) || inputContext.IsDown( Buttons.LeftThumbstickDown );
            var wantsLeft = inputContext.IsDown( Keys.A ) || inputContext.IsDown( Keys.Left ) || inputContext.IsDown( Buttons.DPadLeft ) || inputContext.IsDown( Buttons.LeftThumbstickLeft );
            var wantsRight = inputContext.IsDown( Keys.D ) || inputContext.IsDown( Keys.Right ) || inputContext.IsDown( Buttons.DPadRight ) || inputContext.IsDown( Buttons.LeftThumbstickRight );
            var wantsJump = inputContext.IsDown( Keys.LeftAlt ) || inputContext.IsDown( Keys.Z ) || inputContext.IsDown( Keys.Space ) || inputContext.IsDown( Buttons.A );

            // Right Shift and the B button open on a single press, while Left Shift opens on every
            // frame it is held.
            var wantsOpenDoor = inputContext.IsSinglePress( Keys.RightShift ) || inputContext.IsDown( Keys.LeftShift ) || inputContext.IsSinglePress( Buttons.B );

            var wantsFire = inputContext.IsDown( Keys.RightControl ) || inputContext.IsDown( Keys.X ) || inputContext.IsDown( Keys.LeftControl ) || inputContext.IsDown( Buttons.X );

            bool isInFirePose = false;
          
            // The pose timer counts down every frame and is refilled while fire is held, so
            // isInFirePose stays true for FIRE_POSE_TIME after release.
            m_FirePoseTimer -= elapsedSeconds;

            if( wantsFire ) {
                m_FirePoseTimer = FIRE_POSE_TIME;
            }

            if( m_FirePoseTimer > 0.0f ) {
                isInFirePose = true;
            }
            
            var wantsAnyLeft = wantsLeft || wantsRight;

            // Reset every frame; only the crouch branch sets it to 1, so the camera look lasts
            // just while crouching.
            m_GameState.Camera.VerticalLookInput = 0;

            if( wantsJump ) {
                // A jump starts only when standing on something, with no jump in progress and the
                // key released since the last jump. The takeoff transition depends on whether the
                // player was idle or running.
                if( Entity.Contacting.Bottom && ( m_JumpTimer < 0.0f ) && m_JumpKeyReset ) {
                    m_JumpTimer = 0.0f;

                    if( m_Sprite.CurrentAnimation.Name == "Idle" ) {
                        m_Sprite.RewindAndPlay( "IdleToJump", "Jumping" );
                    } else if( m_Sprite.CurrentAnimation.Name == "RunCycle" ) {
                        m_Sprite.RewindAndPlay( "RunToJump", "Jumping" );
                    } else {
                        m_Sprite.Play( "Jumping" );
                    }

                    m_SoundBank.Play( "JumpTakeoff", 1.0f, RandomUtilities.Between( 0.15f, 0.2f ) );
                    DoFootstepSmokePuffs( 2 );
                }

                m_JumpKeyReset = false;
            } else {
                // Releasing the key after MinimumJumpTime ends the jump and cuts upward speed to
                // JumpInterruptVelocity. A tap shorter than the minimum keeps rising until the
                // timer passes it, then gets cut on that frame.
                if ( m_JumpTimer >= MinimumJumpTime ) {
                    m_JumpTimer = -1.0f;

                    if( Entity.Velocity.Y < 0.0f ) {
                        Entity.Velocity.Y = JumpInterruptVelocity;
                    }
                }

                m_JumpKeyReset = true;
            }

            // During the first MaximumJumpTime seconds, vertical velocity is pinned at
            // -JumpVelocity with no gravity. With quick controls that is 0.28 s at 800 px/s, about
            // 224 px, before gravity adds roughly 800²/(2·2667), about 120 px more. Past
            // JumpInterruptibleTime, or on hitting a ceiling, the jump state ends and releasing no
            // longer cuts speed.
            if( m_JumpTimer >= 0.0f ) {
                m_JumpTimer += elapsedSeconds;

                if ( m_JumpTimer < MaximumJumpTime ) {
                    Entity.Velocity.Y = -JumpVelocity;
                } else {
                    Entity.Velocity += Gravity * elapsedSeconds;
                }

                if ( m_JumpTimer > JumpInterruptibleTime ) {
                    m_JumpTimer = -1.0f;
                }

                if( Entity.Contacting.Top ) {
                    m_JumpTimer = -1.0f;
                }
            } else {
                Entity.Velocity += Gravity * elapsedSeconds; 
            }

            // On the ground, moving against the current direction uses the much larger
            // GroundDeceleration as a skid; otherwise GroundAcceleration applies. At 1600 px/s²
            // and 60 fps, speed grows about 26.7 px/s per frame and reaches 550 in about 0.34 s.
            if( wantsLeft ) {
                if( IsOnGround() ) {
                    if( Entity.Velocity.X > 0.0f ) {
                        Entity.Velocity.X -= GroundDeceleration * elapsedSeconds;
                    } else {
                        Entity.Velocity.X -= GroundAcceleration * elapsedSeconds;
                    }
                } else {
                    // In the air, the first step from a standstill is multiplied by
                    // AirAccelerationFirstStepFactor for a quicker start.
                    if( Entity.Velocity.X == 0.0f ) {
                        Entity.Velocity.X -= AirAcceleration * elapsedSeconds * AirAccelerationFirstStepFactor;
                    } else {
                        Entity.Velocity.X -= AirAcceleration * elapsedSeconds;
                    }
                }

                // Facing flips only once velocity actually points left, or at once while in the
                // fire pose, so a skid keeps the old facing until it crosses zero.
                if( ( Entity.Velocity.X < 0.0f ) || isInFirePose ) {
                    FaceLeft();
                }
            } else if( wantsRight ) {
                if( IsOnGround() ) {
                    if( Entity.Velocity.X < 0.0f ) {
                        Entity.Velocity.X += GroundDeceleration * elapsedSeconds;
                    } else {
                        Entity.Velocity.X += GroundAcceleration * elapsedSeconds;
                    }
                } else {
                    if( Entity.Velocity.X == 0.0f ) {
                        Entity.Velocity.X += AirAcceleration * elapsedSeconds * AirAccelerationFirstStepFactor;
                    } else
                        Entity.Velocity.X += AirAcceleration * elapsedSeconds;
                }

                if( ( Entity.Velocity.X > 0.0f ) || isInFirePose ) {
                    FaceRight();
                }
            } else if ( IsOnGround() && Entity.Velocity.X != 0.0f ) {
                if( Entity.Velocity.X > 0.0f ) {
                    Entity.Velocity.X -= GroundDeceleration * elapsedSeconds;

                    if( Entity.Velocity.X < 0.0f ) {
                        Entity.Velocity.X = 0.0f;
                    }
                } else if( Entity.Velocity.X < 0.0f ) {
                    Entity.Velocity.X += GroundDeceleration * elapsedSeconds;

                    if( Entity.Velocity.X > 0.0f ) {
                        Entity.Velocity.X = 0.0f;
                    }
                }
            }

            if( IsOnGround() ) {
                Entity.Velocity.X = MathHelper.Clamp( Entity.Velocity.X, -GroundSpeedMax, GroundSpeedMax );
            } else {
                Entity.Velocity.X = MathHelper.Clamp( Entity.Velocity.X, -AirSpeedMax, AirSpeedMax );
            }

            // Caps vertical speed in either direction while keeping its sign.
            if( Math.Abs( Entity.Velocity.Y ) > VerticalSpeedMax ) {
                Entity.Velocity.Y = VerticalSpeedMax * Math.Sign( Entity.Velocity.Y );
            }

            // ducking
            if ( Entity.Box.Size.Y < HIT_BOX_SIZE.Y - 28.0f ) {
                Entity.Box.TopLeft.Y -= DUCKING_HIT_BOX_REDUCTION;
                Entity.SetSubscribersToCurrentAlignment();
            }

            // Grounded logic runs only outside an active jump, so takeoff animations are not
            // immediately replaced by run or idle.
            if( IsOnGround() && m_JumpTimer < 0 ) {
                float speed = Math.Abs( Entity.Velocity.X );

                // Moving while pressed against a wall counts as standing, so the idle branch
                // handles it and no footsteps play.
                if( speed != 0.0f && !Entity.Contacting.Left && !Entity.Contacting.Right ) {
                    PlayLandingSoundIfNeeded();

                    // From Idle, the run cycle is rewound and the IdleToRun transition plays
                    // first; while that transition runs, nothing else is chosen.
                    if( m_Sprite.CurrentAnimation.Name == "Idle" ) {
                        m_Sprite.Animations["RunCycle"].Rewind();
                        m_Sprite.RewindAndPlay( "IdleToRun", "RunCycle" );
                    } else if ( m_Sprite.CurrentAnimation.Name != "IdleToRun" ) {
                        if( wantsUpAim ) {
                            m_Sprite.Play( "RunningUpShot" );
                            m_UpperSprite.Visible = true;
                            m_UpperSprite.Play( "RunningUpShot2" );
                            // The upper sprite is seeked to the lower sprite's current time so the
                            // two halves stay in step.
                            m_UpperSprite.CurrentAnimation.SeekTo( m_Sprite.CurrentAnimation.CurrentTime );
                        } else if( isInFirePose ) {
                            m_Sprite.Play( "RunningSideShot" );
                        } else {
                            m_Sprite.Play( "RunCycle" );
                        }

                        // Animation speed is the fraction of maximum ground speed, so a run at 275
                        // px/s animates at half rate.
                        m_Sprite.CurrentAnimation.Speed = Math.Abs( Entity.Velocity.X ) / GroundSpeedMax;
                    }

                    if( m_FootstepTimer > FOOTSTEP_INTERVAL ) {
                        m_FootstepTimer -= FOOTSTEP_INTERVAL;
                        int sound;
                        
                        // Rerolls until the pick differs from the previous step's sound.
                        do {
                            sound = RandomUtilities.Between( 1, 3 );
                        } while ( sound == m_LastFootstepSound );

                        m_LastFootstepSound = sound;

                        float pitch = RandomUtilities.Between( -0.1f, 0.1f );
                        float volume = RandomUtilities.Between( 0.5f, 1.0f );
                        // Quieter steps at lower speed: a random 0.5 to 1.0 volume scaled by the
                        // speed fraction.
                        volume *= Math.Abs( Entity.Velocity.X ) / GroundSpeedMax;

                        switch( (FootstepSoundIndex)sound ) {
                            case FootstepSoundIndex.Footstep01: m_SoundBank.Play( "Footstep01", volume, pitch ); break;
                            case FootstepSoundIndex.Footstep02: m_SoundBank.Play( "Footstep02", volume, pitch ); break;
                            case FootstepSoundIndex.Footstep03: m_SoundBank.Play( "Footstep03", volume, pitch ); break;
                        }

                        DoFootstepSmokePuffs( 4 );
                    } else {
                        m_FootstepTimer += elapsedSeconds * ( Math.Abs( Entity.Velocity.X ) / GroundSpeedMax );
                    }
                } else {
                    PlayLandingSoundIfNeeded();
                    // Parking the timer 0.02 below the interval makes the first step after
                    // starting to run sound within about 0.02 s at full speed.
                    m_FootstepTimer = FOOTSTEP_INTERVAL - 0.02f;

                    if( isInFirePose ) {
                        m_Sprite.Play( "StandingShot" );
                    } else { 
                        m_Sprite.Play( "Idle" );
                    }
                }

                // Aiming up wins when standing still or blocked by a wall. Down without horizontal
                // input crouches instead: it looks the camera down and lowers the top of the box,
                // which the check above undoes next frame.
                if ( wantsUpAim && ( ( Entity.Velocity.X == 0.0f ) || Entity.Contacting.Left || Entity.Contacting.Right ) ) {
                    m_Sprite.Play( "UpwardsShot" );
                    m_UpperSprite.Play( "UpwardsShot2" );
                    m_UpperSprite.Visible = true;
                } else if( wantsDownAim && !wantsAnyLeft ) {
                    m_Sprite.Play( "CrouchedShot" );
                    m_GameState.Camera.VerticalLookInput = 1;

                    Entity.Box.TopLeft.Y += DUCKING_HIT_BOX_REDUCTION;
                    Entity.SetSubscribersToCurrentAlignment();
                }
            } else if ( IsAirborne() ) {
                if ( !wantsAnyLeft ) {
                    // Air drag applies only with no horizontal input. It is limited to the current
                    // speed so it stops at zero, and Math.Sign of zero leaves a standstill
                    // unchanged.
                    var amount = AirDeceleration * elapsedSeconds * Math.Sign( Entity.Velocity.X );

                    if ( Math.Abs( amount ) > Math.Abs( Entity.Velocity.X ) ) {
                        amount = Entity.Velocity.X;
                    }

                    Entity.Velocity.X -= amount;
                }

                // The takeoff transitions are left to finish before an airborne pose replaces
                // them.
                if( m_Sprite.CurrentAnimation.Name != "IdleToJump" && m_Sprite.CurrentAnimation.Name != "RunToJump" ) {
                    if( wantsUpAim ) {
                        m_Sprite.Play( "JumpShotUp" );
                        m_UpperSprite.Visible = true;
                        m_UpperSprite.Play( "JumpShotUp2" );
                    } else if( wantsDownAim ) {
                        m_Sprite.Play( "JumpShotDown" );
                    } else if( isInFirePose ) {
                        m_Sprite.Play( "JumpShotSide" );
                    } else {
                        m_Sprite.Play( "Jumping" );
                    }

                    // Rewinding here makes the run cycle start from its first frame after landing.
                    m_Sprite.Animations["RunCycle"].Rewind();
                }
            } 

            if ( wantsOpenDoor ) {
                // Each detected door and crate is told to open; an entity whose owner is neither
                // is ignored.
                for( var i = 0; i != DetectedEntities.Count; ++i ) {
                    var door = DetectedEntities[i].Owner as Door1;

                    if( door != null ) {
                        door.Open();
                    }

                    var crate = DetectedEntities[i].Owner as Crate;

                    if( crate != null ) {
                        crate.Open();
                    }
                }
            }

            var wieldedItem = Inventory.WieldedItem;

            // Muzzle data is filled every frame, even without firing, so pressed, held, periodic
            // and released callbacks all see the current aim.
            m_FireEventArgs.GameTime = inputContext.CurrentGameTime;

            // Aiming up uses a slightly lower muzzle while running; airborne and standing use the
            // same offset.
            if( wantsUpAim ) {
                if( IsRunning() ) {
                    m_FireEventArgs.MuzzlePosition = Position + PROJECTILE_OFFSET_UP_RUNNING;
                } else if( IsAirborne() ) {
                    m_FireEventArgs.MuzzlePosition = Position + PROJECTILE_OFFSET_UP;
                } else {
                    m_FireEventArgs.MuzzlePosition = Position + PROJECTILE_OFFSET_UP;
                }

                m_FireEventArgs.MuzzleDirection = FacingDirection.Up;
            } else if( wantsDownAim ) {
                // Down-aim shoots straight down only in the air. On the ground it becomes a low
                // sideways shot in the facing direction, moved to the running offset when moving
                // with horizontal input held.
                if( IsAirborne() ) {
                    m_FireEventArgs.MuzzlePosition = Position + PROJECTILE_OFFSET_DOWN;
                    m_FireEventArgs.MuzzleDirection = FacingDirection.Down;
                } else {
                    if( IsFacingLeft() ) {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_LOW_LEFT;
                        m_FireEventArgs.MuzzleDirection = FacingDirection.Left;
                    } else {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_LOW_RIGHT;
                        m_FireEventArgs.MuzzleDirection = FacingDirection.Right;
                    }
                    if( wantsAnyLeft && IsFacingLeft() && IsRunning() ) {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_LEFT_RUNNING;
                    } else if( wantsAnyLeft && IsFacingRight() && IsRunning() ) {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_RIGHT_RUNNING;
                    }
                }
            } else {
                // A side shot uses the further running offset only when running and not blocked on
                // that side.
                if( IsFacingLeft() ) {
                    if( IsRunning() && !Entity.Contacting.Left ) {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_LEFT_RUNNING;
                    } else {
                    m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_HIGH_LEFT;
                    }

                    m_FireEventArgs.MuzzleDirection = FacingDirection.Left;
                } else {
                    if( IsRunning() && !Entity.Contacting.Right ) {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_RIGHT_RUNNING;
                    } else {
                        m_FireEventArgs.MuzzlePosition = Entity.Shape.Position + PROJECTILE_OFFSET_HIGH_RIGHT;
                    }
                    m_FireEventArgs.MuzzleDirection = FacingDirection.Right;
                }
            }

            // Standing still on the ground with a side shot forces the standing shot animation
            // over the idle choice made earlier.
            if( isInFirePose && Entity.Velocity.X == 0.0f && IsOnGround() && !wantsUpAim && !wantsDownAim ) {
                m_Sprite.Play( "StandingShot" );
            }

            if( wantsFire ) {
                if( wieldedItem != null ) {
                    // OnFirePressed fires only on the frame the key goes down, while OnFireHeld
                    // runs every held frame.
                    if( !m_LastFireKeyState ) {
                        wieldedItem.OnFirePressed( m_FireEventArgs );
                    }

                    wieldedItem.OnFireHeld( m_FireEventArgs );

                    // Periodic fire adds CooldownTime rather than setting it, so a small negative
                    // overshoot from the countdown carries into the next interval. With a 0.1 s
                    // cooldown at 60 fps, the average rate stays near ten shots per second. A zero
                    // CooldownTime disables periodic fire.
                    if( m_ProjectileCooldownTimer <= 0.0f && wieldedItem.CooldownTime != 0.0f ) {
                        wieldedItem.OnPeriodicFire( m_FireEventArgs );
                        m_ProjectileCooldownTimer += wieldedItem.CooldownTime;
                    }
                } else if( !m_LastFireKeyState || m_ProjectileCooldownTimer > 0.0f ) {
                    SoundBank.Play( "EmptyGunClick" );
                    m_ProjectileCooldownTimer = 0.0f;
                }
            } else {
                // OnFireReleased is sent once on the release edge, and only if an item is wielded
                // then.
                if( m_LastFireKeyState ) {
                    if( wieldedItem != null ) {
                        wieldedItem.OnFireReleased( m_FireEventArgs );
                    }
                }
            }

            // Counts down while positive and is floored to zero otherwise, so a negative overshoot
            // survives only until the next frame.
            if( m_ProjectileCooldownTimer > 0.0f ) {
                m_ProjectileCooldownTimer -= elapsedSeconds;
            } else {
                m_ProjectileCooldownTimer = 0.0f;
            }

            m_LastFireKeyState = wantsFire;

            // The detector box follows the entity's shape position each frame.
            DetectorArea.Shape.Position = Entity.Shape.Position;

            // The sprite is shifted SPRITE_OFFSET_X pixels toward the facing direction from its
            // centered X offset, and the upper sprite copies it two tiles higher.
            var spriteOffsetX = -m_Sprite.Size.X / 2.0f;

            if( IsFacingLeft() ) {
                m_SpriteEntitySubscription.OffsetFromEntityCenter.X = spriteOffsetX - SPRITE_OFFSET_X;
            } else {
                m_SpriteEntitySubscription.OffsetFromEntityCenter.X = spriteOffsetX + SPRITE_OFFSET_X;
            }

            m_UpperSpriteEntitySubscription.OffsetFromEntityCenter = m_SpriteEntitySubscription.OffsetFromEntityCenter - new Vector2( 0.0f, Tile.SIZE.Y * 2.0f );
        }

        private void OnUpdate( GameTime gameTime ) {
            // Win detection runs until the first time the room containing the entity is a win
            // room. It then records a win in the saved state, plays music and shows the message
            // once.
            if( !m_GameState.WinRoomFound ) {
                var room = m_GameState.World.GetRoomFromPixel( Entity.Position );

                if( room.Definition.IsWinRoom ) {
                    m_GameState.WinRoomFound = true;
                    ++m_SavedState.Wins;

                    SoundBank.Play( "WinMusic" );

                    m_GameState.MidMessageDisplay.DisplayMessage( "To Be Continued..." );
                }
            }

            // Death is triggered from shared health rather than at the damage site, so any code
            // lowering Health to zero or below starts the sequence.
            if( !m_IsDead && ( m_GameState.Health <= 0 ) ) {
                m_IsDead = true;
                c_DeathSequence.Start();
            }
        }

        private void Entity_OnOverlapping( Entity2dComponent self, Entity2dComponent other ) {
            var enemy = other.Owner as Enemy;

            // Only the enemy's designated contact-damage entity hurts. Overlaps with its other
            // entities are ignored.
            if( enemy != null && ( other == enemy.ContactDamageEntity ) ) {
                // The running invincibility coroutine gives the grace period; while input is
                // disabled (for example after death) or the debug flag is set, no damage is
                // applied.
                if( !c_Invincibility.IsRunning() && InputEnabled && !DebugSettings.PlayerInvincible ) {
                    m_GameState.Health -= enemy.ContactDamage;

                    GameUtilities.DoPlayerKnockback( this, enemy );
                    c_DamageSequence.Start();
                }
            }
        }

        void DetectorArea_OverlapBegin( Entity2dComponent self, Entity2dComponent other ) {
            // For doors, only the main entity is tracked; any crate entity is accepted.
            if( ( other.Owner is Door1 ) && ( other == ( ( other.Owner as Door1 ).MainEntity ) ) ) {
                DetectedEntities.Add( other );
            }

            if ( other.Owner is Crate ) {
                DetectedEntities.Add( other );
            }
        }

        void DetectorArea_OverlapEnd( Entity2dComponent self, Entity2dComponent other ) {
            // Removes any ended overlap; List.Remove simply returns false for entities that were
            // never added.
            DetectedEntities.Remove( other );
        }

        void PlayLandingSoundIfNeeded() {
            // A landing sound plays only if the sprite is still in a jump animation, which the
            // grounded branch then replaces.
            if( ( m_Sprite.CurrentAnimation.Name == "Jumping" ) || ( m_Sprite.CurrentAnimation.Name == "IdleToJump" ) || ( m_Sprite.CurrentAnimation.Name == "RunToJump" ) ) {
                m_SoundBank.Play( "JumpLanding", 1.0f, -0.5f );
            }
        }

        /// <summary>
        /// Step 0 flashes both sprites as red silhouettes and starts blinking. Step 1 restores
        /// normal drawing after 0.1 s and waits 0.9 s. The last step stops blinking and forces both
        /// sprites visible, since blinking may have left them hidden; invincibility totals about
        /// one second.
        /// </summary>
        private Command DamageSequence( int step ) {
            switch( step ) {
                case 0:
                    SoundBank.Play( "PlayerDamage" );
                    m_Sprite.DrawSillhouetteOnly = true;
                    m_UpperSprite.DrawSillhouetteOnly = true;
                    m_Sprite.Tint = DAMAGE_COLOR;
                    m_UpperSprite.Tint = DAMAGE_COLOR;
                    c_Invincibility.Start();
                    return Command.WaitSeconds( 0.1f );
                case 1:
                    m_Sprite.DrawSillhouetteOnly = false;
                    m_UpperSprite.DrawSillhouetteOnly = false;
                    m_Sprite.Tint = Color.White.ToVector4();
                    m_UpperSprite.Tint = Color.White.ToVector4();
                    return Command.WaitSeconds( 0.9f );
                default:
                    c_Invincibility.Stop();
                    m_Sprite.Visible = true;
                    m_UpperSprite.Visible = true;
                    return Command.Stop();
            }
        }

        /// <summary>
        /// Alternates visibility every two frames and loops until another sequence stops it.
        /// </summary>
        private Command Invincibility( int step ) {
            switch( step ) {
                case 0:
                    m_Sprite.Visible = false;
                    m_UpperSprite.Visible = false;
                    return Command.WaitFrames( 2 );
                case 1:
                    m_Sprite.Visible = true;
                    m_UpperSprite.Visible = true;
                    return Command.WaitFrames( 2 );
                default:
                    return Command.Loop();
            }
        }

        /// <summary>
        /// Blinking and damage are stopped before hiding so neither can make the sprites visible
        /// again. A death is counted only if the win room was not reached. Disabling the entity
        /// removes it from collisions while 30 blood particles spread from its position. After 0.8
        /// s the game saves and moves to the main menu.
        /// </summary>
        private Command DeathSequence( int step ) {
            switch( step ) {
                case 0:
                    InputEnabled = false;
                    c_Invincibility.Stop();
                    c_DamageSequence.Stop();

                    if( !m_GameState.WinRoomFound ) {
                        ++m_SavedState.Deaths;
                    }

                    Hide();
                    Entity.IsEnabled = false;

                    SoundBank.Play( "PlayerDeath" );

                    for( int i = 0; i != 30; ++i ) {
                        var bloodParticle = ObjectPool.Take<BloodParticle1>();
                        Parent.Add( bloodParticle );
                        bloodParticle.DoLargeSplatParticle( Entity.Position );
                        bloodParticle.Color = new Vector4( 0.6f, 0.0f, 0.0f, 1.0f );
                    }

                    return Command.WaitSeconds( 0.8f );
                case 1:
                    Game.ScreenManager.TransitionTo( new MainMenuScreen( Game.ScreenManager ) );
                    m_SavedState.SaveData();
                    return Command.Stop();
                default:
                    return Command.Stop();
            }
        }
    }
}
