/*
 * Steers an entity around the edges of solid geometry, crawling along floors, walls and ceilings.
 * m_Direction keeps one component at ±1, the travel axis, and the other at ±0.9, which presses the
 * entity against the surface it clings to. Each Update sets the entity velocity from that vector.
 * In Traveling, the entity's contact flags trigger a quarter turn at ledges and walls, and
 * FindingFooting then waits until the new surface underfoot is touched. The sprite's rotate and
 * flip flags are re-derived from the vector after every turn.
 */
using System;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	/// <summary>
	/// Helper class for travelling around the perimeters of the Room
	/// </summary>
	public class CrawlHandler
	{
		public Entity2dComponent Entity;
		public LitSpriteComponent Sprite;

		private Vector2 m_Direction;

		private Direction m_CrawlDirection = Direction.Counterclockwise;
		public Direction CrawlDirection
		{
			get { return m_CrawlDirection; }
			set 
			{ 
				// Reversing negates only the ±1 travel component, so the entity heads back while
				// still pressing into the same surface; for example (-1, 0.9) becomes (1, 0.9).
				if(value != m_CrawlDirection)
				{
					m_CrawlDirection = value;
					if(Math.Abs(m_Direction.X) == 1f)
						m_Direction.X *= -1f;
					else
						m_Direction.Y *= -1f;
				}
			}
		}

		public CrawlState State;

		private float GLUE_FORCE = 0.9f;
		public float Velocity = 192f;

		public CrawlHandler()
		{
			// Starts moving left while pressed toward +Y. The CrawlDirection assignment below
			// changes nothing, because the field already holds Counterclockwise.
			m_Direction = new Vector2(-1f, GLUE_FORCE);
			CrawlDirection = Direction.Counterclockwise;
			State = CrawlState.FindingFooting;
		}

		/// <summary>
		/// Turns the glue component toward the way the entity was moving, so it presses into that
		/// surface; with positive X velocity it rotates until X is +0.9. Clockwise turns cycle each
		/// component through ±1 and ±0.9, so each loop ends within three turns. Zero velocity
		/// leaves the vector unchanged.
		/// </summary>
		public void OrientFromEntityVelocity()
		{
			State = CrawlState.FindingFooting;
			if(Entity.Velocity.X > 0f)
			{
				while(m_Direction.X != GLUE_FORCE)
					RotateCw();
			}
			else if(Entity.Velocity.X < 0f)
			{
				while(m_Direction.X != -GLUE_FORCE)
					RotateCw();
			}
			else if(Entity.Velocity.Y > 0)
			{
				while(m_Direction.Y != GLUE_FORCE)
					RotateCw();
			}
			else if(Entity.Velocity.Y < 0)
			{
				while(m_Direction.Y != -GLUE_FORCE)
					RotateCw();
			}
		}

		public void Update(GameTime gameTime)
		{
			if(Entity == null)
				return;

			UpdateSpriteOrientation();

			switch(State)
			{
				default:
					break;

				case CrawlState.FindingFooting:
					Entity.Velocity = m_Direction * Velocity;
					if(HasContactUnderfoot())
						State = CrawlState.Traveling;
					break;

				case CrawlState.Traveling:
					Entity.Velocity = m_Direction * Velocity;
					// first priority when traveling
					//    are we off the ledge? If so, try to find new footing
					if(!HasContactUnderfoot())
					{
						// Off a ledge, turn toward the surface. Counterclockwise from (-1, 0.9),
						// moving left on a floor, this gives (0.9, 1): moving down while pressed
						// right against the ledge's side.
						if( CrawlDirection == Direction.Counterclockwise )
							RotateCcw();
						else
							RotateCw();
						State = CrawlState.FindingFooting;
					}
					// second priority is checking if we're in a wall
					else if(HasForwardObstacle())
					{
						// Blocked ahead, turn away from the wall. Counterclockwise from (-1, 0.9),
						// this gives (-0.9, -1): climbing while pressed left against the wall.
						if( CrawlDirection == Direction.Counterclockwise )
							RotateCw();
						else
							RotateCcw();
						State = CrawlState.FindingFooting;
					}
					break;
			}
		}

		public enum CrawlState
		{
			Traveling,
			FindingFooting
		}
		
		public enum Direction
		{
			Clockwise,
			Counterclockwise
		}

		/// <summary>
		/// The side counted as underfoot depends on both the travel axis and the crawl direction,
		/// because the glue component points opposite ways for the two directions.
		/// </summary>
		public bool HasContactUnderfoot()
		{
			if(CrawlDirection == Direction.Counterclockwise)
			{
				if(m_Direction.X == -1f)
					return Entity.Contacting.Bottom;
				if(m_Direction.X == 1f)
					return Entity.Contacting.Top;
				if(m_Direction.Y == -1f)
					return Entity.Contacting.Left;
				if(m_Direction.Y == 1f)
					return Entity.Contacting.Right;
			}
			else
			{
				if(m_Direction.X == -1f)
					return Entity.Contacting.Top;
				if(m_Direction.X == 1f)
					return Entity.Contacting.Bottom;
				if(m_Direction.Y == -1f)
					return Entity.Contacting.Right;
				if(m_Direction.Y == 1f)
					return Entity.Contacting.Left;
			}
			return false;
		}

		public bool HasForwardObstacle()
		{
			if(m_Direction.X == -1f)
				return Entity.Contacting.Left;
			if (m_Direction.X == 1f)
				return Entity.Contacting.Right;
			if (m_Direction.Y == -1f)
				return Entity.Contacting.Top;
			if (m_Direction.Y == 1f)
				return Entity.Contacting.Bottom;
			return false;
		}

		public void RotateCcw()
		{
			m_Direction = new Vector2( m_Direction.Y, -m_Direction.X );
			UpdateSpriteOrientation();
		}

		public void RotateCw()
		{
			m_Direction = new Vector2( -m_Direction.Y, m_Direction.X );
			UpdateSpriteOrientation();
		}

		public void UpdateSpriteOrientation()
		{
			if (Sprite == null)
				return;

			if(CrawlDirection == Direction.Counterclockwise)
			{
				if(m_Direction.X == -1f)
				{
					Sprite.Rotate90Clockwise = false;
					Sprite.FlipVertically = false;
				}
				else if(m_Direction.X == 1f)
				{
					Sprite.Rotate90Clockwise = false;
					Sprite.FlipVertically = true;
				}
				else if(m_Direction.Y == -1f)
				{
					Sprite.Rotate90Clockwise = true;
					Sprite.FlipVertically = false;
				}
				else if(m_Direction.Y == 1f)
				{
					Sprite.Rotate90Clockwise = true;
					Sprite.FlipVertically = true;
				}
			}
			else
			{
				if(m_Direction.X == -1f)
				{
					Sprite.Rotate90Clockwise = false;
					Sprite.FlipVertically = true;
				}
				else if(m_Direction.X == 1f)
				{
					Sprite.Rotate90Clockwise = false;
					Sprite.FlipVertically = false;
				}
				else if(m_Direction.Y == -1f)
				{
					Sprite.Rotate90Clockwise = true;
					Sprite.FlipVertically = true;
				}
				else if(m_Direction.Y == 1f)
				{
					Sprite.Rotate90Clockwise = true;
					Sprite.FlipVertically = false;
				}
			}
		}
	}
}
