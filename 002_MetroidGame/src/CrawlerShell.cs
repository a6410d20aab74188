/*
 * Defines an ingredient-only pickup with no equip state, a quantity of one and a cropped drop
 * sprite.
 */
using System;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
	public class CrawlerShell : Item
	{
		public CrawlerShell() : base ()
		{
			Description = "Rich in calcium.";
			IsEquipped = null;
			ItemName = "Crawler Shell";
			Type = ItemType.IngredientOnly;
			Quantity = 1;
			SheetTextureName = "ItemPickups_0003";
			ItemDropInset = new Rectangle(12, 18, 41, 25);
			ItemDropScale = 1f;
		}
	}
}
