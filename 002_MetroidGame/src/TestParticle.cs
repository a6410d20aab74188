/*
 * A pooled 16-by-16 lit sprite with a physics box that uses gravity and interacts only with static
 * geometry. The sprite and box are created on the first Initialize and reused after that. A
 * position subscription ties the sprite to the box, and Position and Velocity read and write the
 * box directly.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework.Graphics;

namespace MetroidGame
{
	public class TestParticle : GameObject, IPooledObject
	{
		private LitSpriteComponent m_Sprite;
		private Entity2dComponent m_Entity;


		public Vector2 Position
		{
			get { return m_Entity.Shape.Position; }
			set { m_Entity.Shape.Position = value; }
		}

		public Vector2 Velocity
		{
			get { return m_Entity.Velocity; }
			set { m_Entity.Velocity = value; }
		}

		// default constructor
		public TestParticle()
		{
			AddComponent(new UpdateableComponent(OnUpdate));
		}

		public TestParticle(GameObject parent)
			: base(parent)
		{
			AddComponent(new UpdateableComponent(OnUpdate));
		}

		public void Initialize(GameObject temporaryParent)
		{
			if ( m_Sprite == null)
			{
				// The sprite must exist before the entity, because the box shape is built from the
				// sprite's TopLeft and Size.
				m_Sprite = new LitSpriteComponent
				{
					ColorTexture = temporaryParent.Content.Load<Texture2D>("Content/Textures/TestParticle"),
					NormalTexture = temporaryParent.Content.Load<Texture2D>("Content/Textures/TestParticle_NRM"),
					SpecularTexture = temporaryParent.Content.Load<Texture2D>("Content/Textures/TestParticle_SPEC"),
					Size = new Vector2(16, 16),
					TopLeft = Vector2.Zero,
					UseCameraPositioning = true,
				};
				AddComponent(m_Sprite);
			}

			if (m_Entity == null)
			{
				m_Entity = new Entity2dComponent
				{
					IsStatic = false,
					OnlyInteractWithStatic = true,
					Shape = new BoxShape2d(m_Sprite.TopLeft, m_Sprite.Size),
					Velocity = Vector2.Zero,
					UseGravity = true,
				};
				m_Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));
				AddComponent(m_Entity);
			}
		}

		private void OnUpdate(GameTime gameTime)
		{
		}
	}
}
