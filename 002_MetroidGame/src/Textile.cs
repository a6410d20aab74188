using Microsoft.Xna.Framework;

namespace MetroidGame
{
    /// <summary>
    /// A stackable crafting ingredient, woven fibre for the Lava Suit.
    /// </summary>
    public class Textile : Item
    {
        public Textile() : base()
        {
            Description = "Tough woven fibre.";
            IsEquipped = null;
            ItemName = "Textile";
            Type = ItemType.IngredientOnly;
            Quantity = 1;
            SheetTextureName = "ItemPickups_0006";
            // Inset and scale only adjust how the dropped pickup is drawn and collided.
            ItemDropInset = new Rectangle(14, 16, 36, 32);
            ItemDropScale = 0.75f;
        }
    }
}
