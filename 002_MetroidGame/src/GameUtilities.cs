using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public static class GameUtilities
    {
        /// <summary>
        /// The game state held by the root object, or null when the object is not attached to it.
        /// </summary>
        public static GameStateComponent GameState(this GameObject gameObject)
        {
            return gameObject.Nearest<GameStateComponent>();
        }

        /// <summary>
        /// The saved state held by the root object, or null when the object is not attached to it.
        /// </summary>
        public static SavedStateComponent SavedState(this GameObject gameObject)
        {
            return gameObject.Nearest<SavedStateComponent>();
        }

        /// <summary>
        /// Examines the gameObject's parent to determine if it is in a room.  If it is, and the room does not match the room that the given worldPosition is in, then remove it from the world and attach it to the new room.
        /// </summary>
        public static void ChangeRoomsIfNeeded(GameObject gameObject, Vector2 worldPosition)
        {
            var rootParent = gameObject.Parent;

            // Climbs the parent chain to the nearest Room, which may be any number of levels
            // above.
            while (rootParent != null && rootParent is Room == false)
                rootParent = rootParent.Parent;

            var room = rootParent as Room;

            // Objects outside any room, or in a room detached from a world, are left where they
            // are.
            if (room == null || room.ParentWorld == null)
                return;

            var potentialNewRoom = room.ParentWorld.GetRoomFromPixel(worldPosition);

            // A position outside every room gives null, and the object then stays in its current
            // room.
            if (potentialNewRoom != null && room != potentialNewRoom)
            {
                gameObject.Remove();
                potentialNewRoom.Add(gameObject);
            }
        }

        /// <summary>
        /// Find the direction and knockback amount from the enemy towards the player and apply that amount to the player's Entity velocity.
        /// </summary>
        public static void DoPlayerKnockback(Player player, Enemy enemy)
        {
            var knockbackSource = enemy.Find<Entity2dComponent>();
            if (knockbackSource == null)
                return;

            // No knockback is applied while the player's input is disabled.
            if (!player.InputEnabled)
                return;

            var knockbackDirection = player.Entity.Position - knockbackSource.Position;

            // If the player and enemy share a position, the zero vector is left unnormalized, so
            // no force is applied.
            if (knockbackDirection != Vector2.Zero)
                knockbackDirection.Normalize();

            // The knockback is added to the existing velocity, so repeated hits in quick
            // succession add up.
            var knockbackForce = knockbackDirection * enemy.KnockbackFactor;

            player.Entity.Velocity += knockbackForce;
        }

        /// <summary>
        /// Returns a direction vector, which can be added to a position vector to move a step in that direction.
        /// </summary>
        public static Vector2 VectorFromDirection(FacingDirection facingDirection)
        {
            // Screen Y points down, so sine is negated. For example, NorthEast is about (0.707,
            // -0.707).
            switch (facingDirection)
            {
                case FacingDirection.Up:
                    return new Vector2(0f, -1f);
                case FacingDirection.UpperRight:
                    return new Vector2((float)Math.Cos(Math.PI * 0.25f), (float)-Math.Sin(Math.PI * 0.25f));
                case FacingDirection.Right:
                    return new Vector2(1f, 0f);
                case FacingDirection.LowerRight:
                    return new Vector2((float)Math.Cos(Math.PI * -0.25f), (float)-Math.Sin(Math.PI * -0.25f));
                case FacingDirection.Down:
                    return new Vector2(0f, 1f);
                case FacingDirection.LowerLeft:
                    return new Vector2((float)Math.Cos(Math.PI * 0.25f + Math.PI), (float)-Math.Sin(Math.PI * 0.25f + Math.PI));
                case FacingDirection.Left:
                    return new Vector2(-1f, 0f);
                case FacingDirection.UpperLeft:
                    return new Vector2((float)Math.Cos(Math.PI * -0.25f + Math.PI), (float)-Math.Sin(Math.PI * -0.25f + Math.PI));
            }

            // Any value not handled above falls back to East.
            return new Vector2(1, 0);
        }
    }
}
