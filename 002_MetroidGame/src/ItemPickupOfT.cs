using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    /// <summary>
    /// Pickup wrapping a specific item; it takes its name and sheet texture from that item.
    /// </summary>
    public class ItemPickup<T> : ItemPickup where T : Item
    {
        T m_Item;

        public ItemPickup(GameObject parent, T item) : base(parent)
        {
            m_Item = item;
            ItemName = item.ItemName;

            InitializeSpriteAndEntity(item.SheetTextureName);

            if (item.GetType() == typeof(AmmoReplicator))
            {
                // Don't play the fancy item music when picking up the
                // ammo replicator...it interrupts the ammo pickup
                // sound effect
                PlayFancyMusic = false;
            }
        }

        protected override void OnPickup()
        {
            m_Item.OnPickup();
            // Instant items apply their effect in OnPickup and are never stored in the inventory.
            if (m_Item.Type != ItemType.Instant)
            {
                Inventory.Add(m_Item);
            }
            base.OnPickup();
        }
    }
}
