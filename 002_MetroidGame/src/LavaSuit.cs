/*
 * Equippable item, at most one equipped at once, that sets lava protection to 0.5 while equipped
 * and back to 0 when unequipped.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class LavaSuit : Item
    {
        public LavaSuit()
        {
            Description = "Reduces lava damage.";
            IsEquipped = false;
            CanOnlyEquipOne = true;
            ItemName = "Lava Suit";
            Type = ItemType.Equippable;
            // A null quantity leaves the suit without a count.
            Quantity = null;
            SheetTextureName = "ItemPickups_0001";
        }

        protected override void OnEquip()
        {
            m_GameState.LavaProtection = 0.5f;
        }

        protected override void OnUnequip()
        {
            m_GameState.LavaProtection = 0.0f;
        }
    }
}
