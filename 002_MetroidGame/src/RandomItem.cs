/*
 * Pickup that shows the RandomPickup frame and otherwise keeps base behaviour.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class RandomItem : ItemPickup
    {
        public RandomItem(GameObject parent) : base(parent)
        {
            InitializeSpriteAndEntity("RandomPickup");
        }
    }
}
