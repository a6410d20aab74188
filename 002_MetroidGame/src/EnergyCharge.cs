/*
 * Defines an instant item that adds 10 health to the game state when picked up and then runs the
 * base pickup handling. The constructor sets its name, sprite sheet name and drop rectangle.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class EnergyCharge : Item
    {
        public EnergyCharge()
        {
            Description = "";
            IsEquipped = null;
            ItemName = "Energy Charge";
            Type = ItemType.Instant;
            Quantity = 1;
            SheetTextureName = "EnergyCharge";
            ItemDropInset = new Rectangle(24, 24, 17, 17);
            ItemDropScale = 1.0f;
        }

        public override void OnPickup()
        {
            m_GameState.AddHealth(10);
            base.OnPickup();
        }
    }
}
