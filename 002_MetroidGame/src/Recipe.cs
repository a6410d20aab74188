/*
 * Holds a fixed static table of crafting recipes, each turning counted ingredient items into a
 * counted result item. GetForItem finds recipes by ingredient type only. IngredientsAvailable
 * checks the inventory for every ingredient's type and quantity. Cook takes the ingredients out of
 * the inventory and adds a fresh pooled copy of the result, but it does not check availability
 * itself, so callers call IngredientsAvailable first.
 */
using System;
using System.Collections.Generic;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class Recipe
    {
        public const int MAX_RECIPES_PER_ITEM = 6;

        #region Factory methods

        public static List<Recipe> AllRecipes = new List<Recipe>() {

            new Recipe() {
                // Result and Ingredients are template items: the recipe code only reads their type
                // and Quantity and never puts them into the inventory.
                Result = Item.Take<ChainBullets>(25),
                Ingredients = { Item.Take<ChainBullets>(1), Item.Take<AmmoReplicator>(1) }
            },

            new Recipe() {
                Result = Item.Take<RockGun>(15),
                Ingredients = { Item.Take<RockGun>(1), Item.Take<AmmoReplicator>(1) }
            },

            new Recipe() {
                Result = Item.Take<SpreadShot>(8),
                Ingredients = { Item.Take<SpreadShot>(1), Item.Take<AmmoReplicator>(1) }
            },

            new Recipe() {
                Result = Item.Take<CrawlerBeam>(8),
                Ingredients = { Item.Take<CrawlerBeam>(1), Item.Take<AmmoReplicator>(1) }
            },

            new Recipe() {
                Result = Item.Take<RockGun>(30),
                Ingredients = { Item.Take<Silicate>(2) }
            },

            new Recipe() {
                Result = Item.Take<CrawlerBeam>(15),
                Ingredients = { Item.Take<CrawlerShell>(2), Item.Take<Phosphor>(1) }
            },

            new Recipe() {
                Result = Item.Take<LavaSuit>(),
                Ingredients = { Item.Take<Textile>(1), Item.Take<Silicate>(2) }
            },

            new Recipe() {
                Result = Item.Take<Silicate>(1),
                Ingredients = { Item.Take<CrawlerShell>(2) }
            }

        };

        /// <summary>
        /// Appends to the caller's list without clearing it. Only ingredients are matched, so a
        /// RockGun item finds the RockGun plus AmmoReplicator recipe but not the Silicate recipe
        /// that produces RockGun.
        /// </summary>
        public static void GetForItem(Item item, ref List<Recipe> results)
        {
            for (int i = 0; i < AllRecipes.Count; i++) {
                if (AllRecipes[i].Involves(item)) results.Add(AllRecipes[i]);
            }
        }

        #endregion

        public void Cook()
        {
            foreach(Item ingredient in Ingredients) Inventory.Remove(ingredient);
            
            // A new instance of the result's type comes from the pool, so the template stays
            // untouched and the recipe can be cooked again.
            Item result = (Item)ObjectPool.Take(Result.GetType());
            result.IsDiscovered = true;
            result.Quantity = Result.Quantity;
            Inventory.Add(result);
        }

        public bool IngredientsAvailable()
        {
            foreach (Item ingredient in Ingredients) {
                // Checks each ingredient's type against its template Quantity. Silicate(2) fails
                // when the inventory holds fewer than two.
                if (!Inventory.Contains(ingredient.GetType(), ingredient.Quantity.Value)) return false;
            }
            return true;
        }

        public bool Involves(Item item)
        {
            var type = item.GetType();
            for (int i = 0; i < Ingredients.Count; i++) {
                // Compares exact runtime types, so a subclass of an ingredient type does not count
                // as a match.
                if (Ingredients[i].GetType() == type) return true;
            }
            return false;
        }

        public Item Result;
        public bool IsLocked;
        public List<Item> Ingredients = new List<Item>();
    }
}
