/*
 * Runs an enemy that crawls along tile surfaces and falls under gravity when it loses footing.
 * While crawling, each update hands movement to a CrawlHandler and times how long it has been
 * searching for footing. While falling, it reorients from its velocity until something touches its
 * bottom. Damage plays a short flash sequence. Death spawns chunks, blood and a light, may leave
 * one item drop, then returns the sprite and removes itself. After the world is built it turns to
 * stand on an adjacent solid tile, and for tileset rendering it becomes an inert sprite.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using System.Xml.Serialization;

namespace MetroidGame
{
	public class Crawler : Enemy, ITilesetPreparable, IWorldBuildPostProcessable
	{

		// ========== NESTED TYPE DEFINITIONS ==========
		public enum CrawlerState { Crawling, Falling }

		// ========== CONSTANT DEFINITIONS ==========
		private const float VELOCITY = 192f;
		/// <summary>
		/// Seconds the crawler may keep searching for footing before it starts to fall.
		/// </summary>
		private const float MAX_FOOTING_TIME = 0.1f;

		// ========== PUBLIC NON-EVENT FIELDS ==========
		public CrawlerState State;

		// ========== CO-ROUTINE DECLARATIONS ==========
		Coroutine? c_DamageSequence, c_DeathSequence;


		// ========== MEMBER FIELD DECLARATIONS ==========
		LitSpriteComponent? m_Sprite;
		Entity2dComponent? m_Entity;
		CrawlHandler? m_CrawlHandler;
		/// <summary>
		/// Time spent finding footing over consecutive updates; any other crawl state resets it to
		/// zero.
		/// </summary>
		float m_FindingFootingTime;

		// ========== CONSTRUCTORS ==========
		public Crawler(GameObject parent) : base( parent )
		{
			AddComponent( new UpdateableComponent( OnUpdate ) );
			IsMobile = true;
			PreventBunching = true;
			Health = 30;

			m_Sprite = SpriteBank.TakeLit( "Crawler" );
			m_Sprite.UseCameraPositioning = true;
			m_Sprite.TopLeft = Vector2.Zero;
			m_Sprite.GroupId = 2;
			m_Sprite.Play( "Move" );
			AddComponent( m_Sprite );

			m_Entity = new Entity2dComponent();
			m_Entity.IsStatic = false;
			m_Entity.Shape = new BoxShape2d( Vector2.Zero, Tile.SIZE );
			m_Entity.DefaultResponse = Collision2dResponse.NotSpecified;
			// The sprite, and further down the contact-damage box, follow the physics entity's
			// position.
			m_Entity.PositionSubscribers.Add( new PositionSubscription( m_Sprite ) );
			m_Entity.OnBeforeCollision = Entity_BeforeCollision;
			AddComponent( m_Entity );

			ShotTargetEntity = m_Entity;

			ContactDamageEntity = new Entity2dComponent();
			ContactDamageEntity.DefaultResponse = Collision2dResponse.PassThrough;
			ContactDamageEntity.IsStatic = true;
			ContactDamageEntity.Shape = new BoxShape2d( m_Entity.Box.TopLeft, m_Entity.Box.Size );
			// The contact-damage box is 70% of the body box, so a 64 by 64 body deals damage
			// through a 44.8 by 44.8 box.
			ContactDamageEntity.Box.Size *= 0.7f;
			m_Entity.PositionSubscribers.Add( new PositionSubscription( ContactDamageEntity ) );
			Add( ContactDamageEntity );

			m_CrawlHandler = new CrawlHandler { Entity = m_Entity, Sprite = m_Sprite };
		}

		// ========== PUBLIC FUNCTIONS ==========
		public override bool DoDamage(int damage)
		{
			Health -= damage;
			if (Health <= 0)
			{
				c_DeathSequence.Start();
			}
			else
			{
				c_DamageSequence.Start();
			}
			// Returns true when health ends at or below zero after this hit.
			return Health <= 0;
		}

		/// <summary>
		/// Probes the four neighboring tiles in the order below, left, above, right. After each
		/// side that is not a StaticTile it rotates the crawl handler clockwise once, and it stops
		/// at the first solid side.
		/// </summary>
		public void DoWorldBuildPostProcessing()
		{
			var room = NearestObject<Room>();
			var pt = room!.GetTileGridPositionFromPixel( m_Entity!.Position );
			// Each probe steps one tile and the next statement undoes it, so pt is back on the
			// crawler's own tile before the next side is tried.
			pt.Y++;
			if (room.GetTile( pt ) is StaticTile) return; //Bottom is good
			pt.Y--;
			m_CrawlHandler!.RotateCw();

			pt.X--;
			if (room.GetTile( pt ) is StaticTile) return; //Left is good
			pt.X++;
			m_CrawlHandler!.RotateCw();

			pt.Y--;
			if (room.GetTile( pt ) is StaticTile) return; //Top is good
			pt.Y++;
			m_CrawlHandler!.RotateCw();

			pt.X++;
			if (room.GetTile( pt ) is StaticTile) return; //Right is good
			pt.X--;
			m_CrawlHandler!.RotateCw();
		}

		// ========== PRIVATE FUNCTIONS ==========
		void OnUpdate( GameTime gameTime )
		{
			float dt = gameTime.Dt();
			GameUtilities.ChangeRoomsIfNeeded( this, m_Entity.Position );
			switch (State)
			{
				case CrawlerState.Crawling:
				{
					m_CrawlHandler!.Update( gameTime );
					if (m_CrawlHandler.State == CrawlHandler.CrawlState.FindingFooting)
					{
						m_FindingFootingTime += dt;
					}
					else
					{
						m_FindingFootingTime = 0;
					}
					// A fall starts only when the footing search has lasted more than 0.1 seconds
					// in a row. Velocity is zeroed so gravity starts the drop from rest.
					if (m_FindingFootingTime > MAX_FOOTING_TIME)
					{
						m_FindingFootingTime = 0;
						State = CrawlerState.Falling;
						m_Entity.UseGravity = true;
						m_Entity.Velocity = Vector2.Zero;
					}
				}
				break;
				case CrawlerState.Falling:
				{
					// While airborne the sprite is reoriented every frame to match the direction
					// of travel.
					m_CrawlHandler!.OrientFromEntityVelocity();
					m_CrawlHandler.UpdateSpriteOrientation();
					// Landing is detected only through bottom contact, and gravity is switched off
					// again before crawling resumes.
					if (m_Entity!.Contacting.Bottom)
					{
						State = CrawlerState.Crawling;
						m_Entity.UseGravity = false;
					}
				}
				break;
			}
		}

		void Entity_BeforeCollision( BeforeCollision2dEventArgs e )
		{
			// Door1 objects stop the crawler and projectiles pass through it; every other owner
			// keeps the entity's NotSpecified default.
			if (e.OtherEntity.Owner is Door1) e.Response = Collision2dResponse.BlockSelf;
			if (e.OtherEntity.Owner is Projectile) e.Response = Collision2dResponse.PassThrough;
		}

		/// <summary>
		/// Step 0 turns the sprite into a tinted silhouette, plays the hit sound, spawns three
		/// blood splats and waits four frames. Any later step restores normal drawing and stops.
		/// </summary>
		Command DamageSequence( int step )
		{
			const int DAMAGE_FLASH_TIME = 4;
			const int BLOOD_PARTICLES = 3;
			switch (step)
			{
				case 0:
				{
					m_Sprite!.Tint = DAMAGE_COLOR;
					m_Sprite.DrawSillhouetteOnly = true;
					SoundBank.Play( "CrawlerHit" );
					for (int i = 0; i < BLOOD_PARTICLES; ++i)
					{
						var blood = ObjectPool.Take<BloodParticle1>();
						Parent.Add( blood );
						blood.Color = new Vector4( 1, 1, 1, 1 );
						blood.DoSmallSplatParticle( m_Entity!.Position );
					}
					return Command.WaitFrames( DAMAGE_FLASH_TIME );
				}
				default:
				{
					m_Sprite!.Tint = new Vector4( 1, 1, 1, 1 );
					m_Sprite.DrawSillhouetteOnly = false;
					return Command.Stop();
				}
			}
		}

		Command DeathSequence( int step )
		{
			const int BLOOD_PARTICLES = 10;
			const int ENEMY_CHUNKS = 20;
			const double CHANCE_TO_DROP_DAMAGE_PORT = 7;
			const double CHANCE_TO_DROP_AMMO_REPLICATOR = 1.25;
			const double CHANCE_TO_DROP_ENERGY_CHARGE = 10;
			switch (step)
			{
				case 0:
				{
					SoundBank.Play( "CrawlerDie" );
					m_Sprite!.Tint = new Vector4( 1, 1, 1, 1 );
					m_Sprite.DrawSillhouetteOnly = false;

					for (int i = 0; i < ENEMY_CHUNKS; ++i)
					{
						var chunk = ObjectPool.Take<EnemyChunk>();
						Parent.Add( chunk );
						chunk.SetSprite( m_Sprite.Name! );
						chunk.RandomizeFromPosition( m_Entity!.Position );
					}

					for (int i = 0; i < BLOOD_PARTICLES; ++i)
					{
						var blood = ObjectPool.Take<BloodParticle1>();
						Parent.Add( blood );
						blood.Color = new Vector4( 1, 1, 1, 1 );
						blood.DoSmallSplatParticle( m_Entity!.Position );
					}

					var dieLight = ObjectPool.Take<DieLight>();
					dieLight.Position = m_Entity!.Position;
					Parent.Add( dieLight );

					// The drop rolls are chained, so a later roll happens only when the earlier
					// ones fail, and at most one item drops per death.
					if (RandomUtilities.PercentChance( CHANCE_TO_DROP_DAMAGE_PORT ))
					{
						var drop = ObjectPool.Take<ItemDrop<CrawlerShell>>();
						drop.Entity.Position = m_Entity.Position;
						Parent.Add( drop );
					}
					else if (RandomUtilities.PercentChance( CHANCE_TO_DROP_AMMO_REPLICATOR ))
					{
						var drop = ObjectPool.Take<ItemDrop<AmmoReplicator>>();
						drop.Entity.Position = m_Entity.Position;
						Parent.Add( drop );
					}
					else if (RandomUtilities.PercentChance( CHANCE_TO_DROP_ENERGY_CHARGE ))
					{
						var drop = ObjectPool.Take<ItemDrop<EnergyCharge>>();
						drop.Entity.Position = m_Entity.Position;
						Parent.Add( drop );
					}

					// Gives back the sprite taken from SpriteBank in the constructor, then removes
					// the crawler; the sequence ends after this single step.
					SpriteBank.GiveBack( m_Sprite );
					Remove();
					return Command.Stop();
				}
				default:
				{
					return Command.Stop();
				}
			}
		}

		public override void GetWorldRectangle( out Vector2 topLeft, out Vector2 size )
		{
			m_Sprite!.GetWorldRectangle( out topLeft, out size );
		}

		public override void SetWorldRectangle( Vector2? topLeft = null, Vector2? size = null )
		{
			base.SetWorldRectangle( topLeft, size );
			m_Sprite!.SetWorldRectangle( topLeft, size );
			if (topLeft == null) return;
			// When only a size is passed, the collision box is left unchanged; a missing size
			// defaults to one tile.
			if (size == null) size = Tile.SIZE;
			m_Entity!.Box.SetShapeFromPixelRectangle( topLeft.Value, size.Value );
		}

		public override bool UseCameraPositioning
		{
			get
			{
				return true;
			}
		}

		public void DoTilesetPreparation()
		{
			// Draws into the tileset-generation group without camera offset, and switches off
			// contact damage, shot detection and updates so the crawler is only a still image.
			m_Sprite!.GroupId = (int)DrawGroup.TilesetGeneration;
			m_Sprite.UseCameraPositioning = false;
			ContactDamageEntity!.IsEnabled = false;
			ShotTargetEntity!.IsEnabled = false;
			Find<UpdateableComponent>()!.IsActive = false;
		}
	}
}
