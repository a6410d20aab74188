/*
 * Runs one physics step per update: it gathers every Entity2dComponent under EntitiesRoot and
 * splits the enabled ones with a shape into static and dynamic lists, then applies gravity and
 * moves the dynamic ones. Dynamic shapes are tested against each other and against static ones,
 * and the overlapping pairs persist across updates in a pooled list that drives the overlap begin,
 * ongoing and end callbacks. Each pair's response comes from before-collision handlers or default
 * responses. A blocking response becomes pooled solution candidates that push the blocked entity
 * clear, mark contact sides, fire after-collision handlers and reflect velocity by bounciness.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// This object handles all collision detection and response between entities.
	/// </summary>
	public class PhysicsSpace2d : GameObject
	{
		/// <summary>
		/// This is the subtree searched for entities on each update; while it is null the step does
		/// nothing.
		/// </summary>
		public GameObject EntitiesRoot;
		public bool IsEnabled = true;
		/// <summary>
		/// Added to each gravity-using dynamic entity's velocity, scaled by elapsed seconds: with
		/// this value and a 0.5 s step, velocity Y grows by 1024.
		/// </summary>
		public Vector2 Gravity = new Vector2(0, 32 * 64);
		

		/// <summary>
		/// Rebuilt from scratch on each update; the static and dynamic lists below hold only the
		/// enabled entities that have a shape.
		/// </summary>
		List<Entity2dComponent> m_Entities = new List<Entity2dComponent>();
		List<Entity2dComponent> m_StaticEntities = new List<Entity2dComponent>();
		List<Entity2dComponent> m_DynamicEntities = new List<Entity2dComponent>();
		/// <summary>
		/// Holds the entities that got at least one blocking solution this update, each listed
		/// once.
		/// </summary>
		List<Entity2dComponent> m_BlockedEntities = new List<Entity2dComponent>();
		/// <summary>
		/// Holds the pairs found overlapping, kept across updates so that overlap begin and end can
		/// be detected; entries are taken from Resources.Entity2dPairs and given back to it.
		/// </summary>
		List<Entity2dPair> m_CollidingPairs = new List<Entity2dPair>();
		/// <summary>
		/// These argument objects are reused for every handler call, so their contents only mean
		/// something while a handler is running.
		/// </summary>
		BeforeCollision2dEventArgs m_CollisionEventArgs = new BeforeCollision2dEventArgs();
		AfterCollision2dEventArgs m_AfterCollisionEventArgs = new AfterCollision2dEventArgs();
		/// <summary>
		/// A probe used only to look up an existing pair by its entities without taking a pair from
		/// the pool.
		/// </summary>
		Entity2dPair m_TestPair = new Entity2dPair();
		List<Entity2dComponent> m_InvolvedEntities = new List<Entity2dComponent>();
		Collision2dSolutionComparer m_SolutionComparer = new Collision2dSolutionComparer();

		public PhysicsSpace2d(string name, GameObject parent)
			: base(name, parent)
		{
			AddComponent(new UpdateableComponent(OnUpdate));
		}

		public PhysicsSpace2d(GameObject parent)
			: this("PhysicsSpace2d", parent)
		{
		}

		/// <summary>
		/// Empties every tracked list and nulls the entity references held by the reused argument
		/// and probe objects.
		/// </summary>
		public void Clear()
		{
			m_AfterCollisionEventArgs.ThisEntity = null;
			m_AfterCollisionEventArgs.OtherEntity = null;
			m_BlockedEntities.Clear();
			m_CollidingPairs.Clear();
			m_CollisionEventArgs.OtherEntity = null;
			m_CollisionEventArgs.ThisEntity = null;
			m_DynamicEntities.Clear();
			m_Entities.Clear();
			m_InvolvedEntities.Clear();
			m_StaticEntities.Clear();
			m_TestPair.Entity1 = null;
			m_TestPair.Entity2 = null;
		}

		private void OnUpdate(GameTime gameTime)
		{
			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (!IsEnabled)
			{
				return;
			}
			if (EntitiesRoot == null)
			{
				return;
			}
			// A zero-length step would move nothing, and returning here also skips the whole
			// collision pass for that update.
			if (elapsedTime == 0)
			{
				return;
			}

			m_Entities.Clear();
			FindAll<Entity2dComponent>(m_Entities, EntitiesRoot);
			m_StaticEntities.Clear();
			m_DynamicEntities.Clear();
			for (int i = 0; i < m_Entities.Count; ++i)
			{
				// Entities found under the root that have no space are adopted by this one; an
				// entity that already has a space keeps it.
				if (m_Entities[i].ParentSpace == null)
				{
					m_Entities[i].ParentSpace = this;
				}
				// Disabled or shapeless entities stay in m_Entities but take no part in motion or
				// collision, and their contact flags are not reset.
				if (m_Entities[i].IsEnabled && m_Entities[i].Shape != null)
				{
					// Reset some fields we use for collision.
					m_Entities[i].Contacting.Reset();

					if (m_Entities[i].IsStatic)
					{
						m_StaticEntities.Add(m_Entities[i]);
					}
					else
					{
						m_DynamicEntities.Add(m_Entities[i]);
					}
				}
			}

			// Apply gravity to all dynamic entities and move them.
			Vector2 gravityThisFrame = Gravity * elapsedTime;
			for (int i = 0; i < m_DynamicEntities.Count; ++i)
			{
				if (m_DynamicEntities[i].UseGravity)
				{
					m_DynamicEntities[i].Velocity += gravityThisFrame;
				}
			}
			// Every velocity gets gravity before any position moves. Positions then advance by
			// velocity times elapsed seconds, so a velocity of (100, 0) over 0.02 s moves 2 units.
			for (int i = 0; i < m_DynamicEntities.Count; ++i)
			{
				m_DynamicEntities[i].Shape.Position += m_DynamicEntities[i].Velocity * elapsedTime;
			}

			// Mark all pairs as non-current.
			for (int i = 0; i < m_CollidingPairs.Count; ++i)
			{
				// Any pair that AddOrUpdatePair does not mark current again during this update's
				// tests is treated as separated below.
				m_CollidingPairs[i].IsCurrent = false;
			}

			// Check for collisions between all entities.
			for (int i = 0; i < m_DynamicEntities.Count; ++i)
			{
				// Shape1 always belongs to a dynamic entity, so Entity1 of every new pair is
				// dynamic; two static entities are never tested against each other.
				Shape2d shape1 = m_DynamicEntities[i].Shape;
				// dynamic-dynamic
				if (!shape1.OwningEntity.OnlyInteractWithStatic)
				{
					// Starting at i + 1 tests each dynamic pair once; an entity flagged
					// OnlyInteractWithStatic on either side skips this loop.
					for (int j = i + 1; j < m_DynamicEntities.Count; ++j)
					{
						Shape2d shape2 = m_DynamicEntities[j].Shape;
						if (!shape2.OwningEntity.OnlyInteractWithStatic)
						{
							if (shape1.IsColliding(shape2))
							{
								AddOrUpdatePair(shape1, shape2);
							}
						}
					}
				}
				// dynamic-static
				for (int j = 0; j < m_StaticEntities.Count; ++j)
				{
					Shape2d shape2 = m_StaticEntities[j].Shape;
					if (shape1.IsColliding(shape2))
					{
						AddOrUpdatePair(shape1, shape2);
					}
				}
			}
			// Remove pairs that are no longer colliding.
			for (int i = m_CollidingPairs.Count - 1; i >= 0; --i)
			{
				// Iterating backward keeps the indices valid while ReleasePair removes entries.
				// End callbacks fire only for pairs whose begin already fired, and each entity is
				// passed itself first.
				if (!m_CollidingPairs[i].IsCurrent)
				{
					if (m_CollidingPairs[i].OverlapBegan)
					{
						if (m_CollidingPairs[i].Entity1.OnOverlapEnd != null)
						{
							m_CollidingPairs[i].Entity1.OnOverlapEnd(m_CollidingPairs[i].Entity1, m_CollidingPairs[i].Entity2);
						}
						if (m_CollidingPairs[i].Entity2.OnOverlapEnd != null)
						{
							m_CollidingPairs[i].Entity2.OnOverlapEnd(m_CollidingPairs[i].Entity2, m_CollidingPairs[i].Entity1);
						}
					}
					ReleasePair(i);
				}
			}

			// Check for collision responses.
			m_BlockedEntities.Clear();
			// Responses are combined with Math.Max on the enum's underlying values, so the enum's
			// declared order decides which response wins when the two entities disagree.
			for (int i = 0; i < m_CollidingPairs.Count; ++i)
			{
				Collision2dResponse response = Collision2dResponse.NotSpecified;
				Entity2dPair pair = m_CollidingPairs[i];
				// See if anyone wants to specify how they deal with it.
				if (pair.Entity1.OnBeforeCollision != null)
				{
					m_CollisionEventArgs.ThisEntity = pair.Entity1;
					m_CollisionEventArgs.OtherEntity = pair.Entity2;
					m_CollisionEventArgs.Response = Collision2dResponse.NotSpecified;
					pair.Entity1.OnBeforeCollision(m_CollisionEventArgs);
					response = (Collision2dResponse)Math.Max((int)response, (int)m_CollisionEventArgs.Response);
				}
				if (pair.Entity2.OnBeforeCollision != null)
				{
					m_CollisionEventArgs.ThisEntity = pair.Entity2;
					m_CollisionEventArgs.OtherEntity = pair.Entity1;
					m_CollisionEventArgs.Response = Collision2dResponse.NotSpecified;
					pair.Entity2.OnBeforeCollision(m_CollisionEventArgs);
					// Entity2 answers from its own point of view. Flipping turns its BlockSelf
					// into the pair's BlockOther (Entity2 blocked) and the reverse, because below,
					// BlockSelf means Entity1 is the blocked one.
					FlipIfBlockResponse(ref m_CollisionEventArgs.Response);
					response = (Collision2dResponse)Math.Max((int)response, (int)m_CollisionEventArgs.Response);
				}
				// Default responses are consulted only when neither handler chose one, and they
				// are combined the same way, with Entity2's flipped.
				if (response == Collision2dResponse.NotSpecified)
				{
					// Look for a default response.
					if (pair.Entity1.DefaultResponse != Collision2dResponse.NotSpecified)
					{
						response = pair.Entity1.DefaultResponse;
					}
					if (pair.Entity2.DefaultResponse != Collision2dResponse.NotSpecified)
					{
						Collision2dResponse response2 = pair.Entity2.DefaultResponse;
						FlipIfBlockResponse(ref response2);
						response = (Collision2dResponse)Math.Max((int)response, (int)response2);
					}
				}
				if (response == Collision2dResponse.NotSpecified)
				{
					// Nobody responded, set to default of passthrough.
					response = Collision2dResponse.PassThrough;
				}

				// Other responses, including PassThrough, leave positions untouched; only a
				// blocking response creates a solution candidate.
				if (response == Collision2dResponse.BlockSelf ||
					response == Collision2dResponse.BlockOther)
				{
					// Figure out which entity is blocking and which is blocked.
					Entity2dComponent blockedEntity;
					Entity2dComponent blockingEntity;
					if (response == Collision2dResponse.BlockSelf)
					{
						blockedEntity = pair.Entity1;
						blockingEntity = pair.Entity2;
					}
					else
					{
						blockedEntity = pair.Entity2;
						blockingEntity = pair.Entity1;
					}
					// An entity blocked by several others appears here once but collects one
					// candidate per blocking pair.
					if (!m_BlockedEntities.Contains(blockedEntity))
					{
						m_BlockedEntities.Add(blockedEntity);
					}
					// Check to see how much we would need to adjust the blocked entity's
					// position to remove the overlap.
					Vector2 positionAdjustment = blockedEntity.Shape.GetOverlapResolution(blockingEntity.Shape);
					// Store this as a solution candidate. Some entites will block with multiple
					// entities, so we will need to sort the solutions so the 'best' one gets
					// chosen.
					var solution = Resources.Collision2dSolutions.Take();
					// The adjustment was computed from positions before any resolution this update
					// and is applied in the loop below.
					solution.Pair = pair;
					solution.BlockingEntity = blockingEntity;
					solution.BlockedEntity = blockedEntity;
					solution.PositionAdjustment = positionAdjustment;
					solution.ResolvedOverlapCount = 0;
					solution.IsResolved = false;
					blockedEntity.SolutionCandidates.Add(solution);
				}
			}
			
			// Each blocked entity is resolved on its own: every candidate is tried and scored by
			// the blockers it clears, the candidates are sorted, and they are then applied in
			// sorted order.
			for (int i = 0; i < m_BlockedEntities.Count; ++i)
			{
				var solutions = m_BlockedEntities[i].SolutionCandidates;
				var blockedEntity = m_BlockedEntities[i];
				m_InvolvedEntities.Clear();
				
				// m_InvolvedEntities ends up listing each distinct blocker of this entity once.
				for (int j = 0; j < solutions.Count; ++j)
				{
					if (!m_InvolvedEntities.Contains(solutions[j].BlockingEntity))
					{
						m_InvolvedEntities.Add(solutions[j].BlockingEntity);
					}
				}
				// Each candidate is applied, scored by how many involved blockers no longer
				// overlap, then undone, so scoring leaves the position unchanged. With two
				// blockers, a push that clears both scores 2 and one that clears only its own
				// scores 1.
				for (int j = 0; j < solutions.Count; ++j)
				{
					blockedEntity.Shape.Position += solutions[j].PositionAdjustment;
					solutions[j].ResolvedOverlapCount = 0;
					for (int k = 0; k < m_InvolvedEntities.Count; ++k)
					{
						if (!blockedEntity.Shape.IsColliding(m_InvolvedEntities[k].Shape))
						{
							solutions[j].ResolvedOverlapCount++;
						}
					}
					blockedEntity.Shape.Position -= solutions[j].PositionAdjustment;
				}
				// solutions refers to this same list, so the loops below see the comparer's order.
				m_BlockedEntities[i].SolutionCandidates.Sort(m_SolutionComparer);
				Vector2 netTotalPositionAdjustment = Vector2.Zero;
				for (int j = 0; j < solutions.Count; ++j)
				{
					Vector2 positionAdjustment = Vector2.Zero;
					// After one adjustment is applied, any later candidate whose blocker no longer
					// overlaps is marked resolved without its own push. That blocker gets its
					// contact sides from the adjustment just applied, and its after-collision
					// handlers fire.
					if (!solutions[j].IsResolved)
					{
						positionAdjustment = solutions[j].PositionAdjustment;
						blockedEntity.Shape.Position += positionAdjustment;
						netTotalPositionAdjustment += positionAdjustment;
						solutions[j].IsResolved = true;
						MarkContacts(blockedEntity, positionAdjustment);
						MarkContactsInverse(solutions[j].BlockingEntity, positionAdjustment);
						TriggerAfterCollisionEvents(solutions[j]);
						for (int k = j + 1; k < solutions.Count; ++k)
						{
							if (!blockedEntity.Shape.IsColliding(solutions[k].BlockingEntity.Shape))
							{
								solutions[k].IsResolved = true;
								MarkContactsInverse(solutions[k].BlockingEntity, positionAdjustment);
								TriggerAfterCollisionEvents(solutions[k]);
							}
						}
					}
				}
				// Return the solutions to the pool.
				for (int j = 0; j < solutions.Count; ++j)
				{
					// References are dropped before pooling so that pooled solutions hold no
					// entities; the list is then cleared for the next update.
					solutions[j].BlockedEntity = null;
					solutions[j].BlockingEntity = null;
					solutions[j].Pair = null;
					Resources.Collision2dSolutions.GiveBack(solutions[j]);
				}
				solutions.Clear();
				// An axis that was pushed on has its velocity reversed and scaled: Velocity.X of
				// 100 with Bounciness.X of 0.5 becomes -50, and a bounciness of 0 stops that axis.
				// Pushes that cancel to a net of zero leave velocity alone.
				if (netTotalPositionAdjustment.X != 0)
				{
					blockedEntity.Velocity.X *= -blockedEntity.Bounciness.X;
				}
				if (netTotalPositionAdjustment.Y != 0)
				{
					blockedEntity.Velocity.Y *= -blockedEntity.Bounciness.Y;
				}
			}
			// Here's the regular overlap events.
			for (int i = 0; i < m_CollidingPairs.Count; ++i)
			{
				var pair = m_CollidingPairs[i];
				// Overlap is tested again after resolution, so a pair pushed apart this update
				// fires no begin or ongoing callback and keeps OverlapBegan false. It stays in the
				// list until a later update no longer detects it.
				if (pair.Entity1.Shape.IsColliding(pair.Entity2.Shape))
				{
					if (!pair.OverlapBegan)
					{
						if (m_CollidingPairs[i].Entity1.OnOverlapBegin != null)
						{
							m_CollidingPairs[i].Entity1.OnOverlapBegin(m_CollidingPairs[i].Entity1, m_CollidingPairs[i].Entity2);
						}
						if (m_CollidingPairs[i].Entity2.OnOverlapBegin != null)
						{
							m_CollidingPairs[i].Entity2.OnOverlapBegin(m_CollidingPairs[i].Entity2, m_CollidingPairs[i].Entity1);
						}
					}
					if (m_CollidingPairs[i].Entity1.OnOverlapping != null)
					{
						m_CollidingPairs[i].Entity1.OnOverlapping(m_CollidingPairs[i].Entity1, m_CollidingPairs[i].Entity2);
					}
					if (m_CollidingPairs[i].Entity2.OnOverlapping != null)
					{
						m_CollidingPairs[i].Entity2.OnOverlapping(m_CollidingPairs[i].Entity2, m_CollidingPairs[i].Entity1);
					}
					pair.OverlapBegan = true;
				}
			}

			// And here's our velocity damping.
			for (int i = 0; i < m_DynamicEntities.Count; ++i)
			{
				// Damping multiplies velocity once per update, not by elapsed time: a damping of
				// 0.9 takes 100 to 90 on each update, whatever the step length.
				m_DynamicEntities[i].Velocity *= m_DynamicEntities[i].Damping;
			}

			// Now update all position subscribers.
			for (int i = 0; i < m_DynamicEntities.Count; ++i)
			{
				// This runs last so that subscribers see positions after resolution and damping.
				m_DynamicEntities[i].UpdatePositionSubscribers();
			}
		}

		// just add pair to list efficiently
		private void AddOrUpdatePair(Shape2d shape1, Shape2d shape2)
		{
			// The reusable probe is filled so that IndexOf can match an existing pair through
			// Entity2dPair's equality without taking a pool object for each test.
			m_TestPair.Entity1 = shape1.OwningEntity;
			m_TestPair.Entity2 = shape2.OwningEntity;
			int existingPairIndex = m_CollidingPairs.IndexOf(m_TestPair);
			if (existingPairIndex == -1)
			{
				Entity2dPair pair = Resources.Entity2dPairs.Take();
				pair.Entity1 = shape1.OwningEntity;
				pair.Entity2 = shape2.OwningEntity;
				// A new pair starts current, with no begin or after-collision events fired yet.
				pair.IsCurrent = true;
				pair.OverlapBegan = false;
				pair.AfterCollisionTriggered = false;
				m_CollidingPairs.Add(pair);
			}
			else
			{
				m_CollidingPairs[existingPairIndex].IsCurrent = true;
				// Clearing AfterCollisionTriggered on each update lets after-collision handlers
				// fire again for a pair that stays in contact.
				m_CollidingPairs[existingPairIndex].AfterCollisionTriggered = false;
			}
		}

		/// <summary>
		/// Swaps BlockSelf and BlockOther; any other response passes through unchanged.
		/// </summary>
		private void FlipIfBlockResponse(ref Collision2dResponse response)
		{
			if (response == Collision2dResponse.BlockOther)
			{
				response = Collision2dResponse.BlockSelf;
			}
			else if (response == Collision2dResponse.BlockSelf)
			{
				response = Collision2dResponse.BlockOther;
			}
		}

		/// <summary>
		/// A positive X push moves the blocked entity right, meaning the blocker was on its left; a
		/// positive Y push likewise marks Top. Zero components mark nothing.
		/// </summary>
		private void MarkContacts(Entity2dComponent entity, Vector2 positionAdjustment)
		{
			if (positionAdjustment.X > 0)
			{
				entity.Contacting.Left = true;
			}
			else if (positionAdjustment.X < 0)
			{
				entity.Contacting.Right = true;
			}
			if (positionAdjustment.Y > 0)
			{
				entity.Contacting.Top = true;
			}
			else if (positionAdjustment.Y < 0)
			{
				entity.Contacting.Bottom = true;
			}
		}
		/// <summary>
		/// Marks the blocker's opposite sides: when the blocked entity is pushed right, the blocker
		/// is touched on its Right.
		/// </summary>
		private void MarkContactsInverse(Entity2dComponent entity, Vector2 positionAdjustment)
		{
			if (positionAdjustment.X > 0)
			{
				entity.Contacting.Right = true;
			}
			else if (positionAdjustment.X < 0)
			{
				entity.Contacting.Left = true;
			}
			if (positionAdjustment.Y > 0)
			{
				entity.Contacting.Bottom = true;
			}
			else if (positionAdjustment.Y < 0)
			{
				entity.Contacting.Top = true;
			}
		}

		/// <summary>
		/// Nulls the entity references before giving the pair back, then removes the pair by index,
		/// which shifts every later entry down by one.
		/// </summary>
		private void ReleasePair(int pairIndex)
		{
			m_CollidingPairs[pairIndex].Entity1 = null;
			m_CollidingPairs[pairIndex].Entity2 = null;
			Resources.Entity2dPairs.GiveBack(m_CollidingPairs[pairIndex]);
			m_CollidingPairs.RemoveAt(pairIndex);
		}

		/// <summary>
		/// Fires each side's handler at most once per pair per update, blocking entity first, with
		/// both sharing m_AfterCollisionEventArgs.
		/// </summary>
		private void TriggerAfterCollisionEvents(Collision2dSolution solution)
		{
			if (!solution.Pair.AfterCollisionTriggered)
			{
				if (solution.BlockingEntity.OnAfterCollision != null)
				{
					m_AfterCollisionEventArgs.ThisEntity = solution.BlockingEntity;
					m_AfterCollisionEventArgs.OtherEntity = solution.BlockedEntity;
					solution.BlockingEntity.OnAfterCollision(m_AfterCollisionEventArgs);
				}
				if (solution.BlockedEntity.OnAfterCollision != null)
				{
					m_AfterCollisionEventArgs.ThisEntity = solution.BlockedEntity;
					m_AfterCollisionEventArgs.OtherEntity = solution.BlockingEntity;
					solution.BlockedEntity.OnAfterCollision(m_AfterCollisionEventArgs);
				}
				solution.Pair.AfterCollisionTriggered = true;
			}
		}
	}
}
