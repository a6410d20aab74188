/*
 * Sets up a single ingredient-only item with quantity one and a null equipped flag. Its pickup
 * sprite comes from one sheet frame, cropped by a fixed inset rectangle.
 */
using System;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class AmmoReplicator : Item
    {
        public AmmoReplicator()
        {
            Description = "Gadget to replicate ammo.";
            IsEquipped = null;
            ItemName = "Ammo Replicator";
            Type = ItemType.IngredientOnly;
            Quantity = 1;
            SheetTextureName = "ItemPickups_0002";
            ItemDropInset = new Rectangle(15, 19, 34, 28);
        }
    }
}
