/*
 * Sets up a stackable ingredient-only item starting at one unit, with its text, its pickup sheet
 * sprite and how its drop sprite is cropped and scaled.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class Phosphor
        : Item
    {
        public Phosphor()
            : base()
        {
            Description = "Light-emitting mineral.";
            IsEquipped = null;
            ItemName = "Phosphor";
            Type = MetroidGame.ItemType.IngredientOnly;
            Quantity = 1;
            SheetTextureName = "ItemPickups_0004";

            ItemDropInset = new Rectangle(15, 17, 34, 30);
            ItemDropScale = 0.75f;
        }
    }
}
