/*
 * Ingredient-only item with no equip state, one per pickup, drawn from sheet frame
 * ItemPickups_0005 with a cropped inset at 0.75 scale.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class Silicate : Item
    {
        public Silicate() : base()
        {
            Description = "A rocky mineral.";
            IsEquipped = null;
            ItemName = "Silicate";
            Type = ItemType.IngredientOnly;
            Quantity = 1;
            SheetTextureName = "ItemPickups_0005";
            ItemDropInset = new Rectangle(12,14, 43, 39);
            ItemDropScale = 0.75f;
        }
    }
}
