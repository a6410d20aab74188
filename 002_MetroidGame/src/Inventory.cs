/*
 * Tracks the player's items as one shared static state: the item list, the types seen so far, five
 * quickslots and the wielded item. Add routes each item by its Type, so equippables are equipped
 * at once, wieldables may take a quickslot and be wielded, and stackables merge into an existing
 * entry of the same runtime type. Remove and Clear hand entries back to ObjectPool after first
 * clearing quickslot and wielded references to them. Items stays ordered by ItemComparer, so Sort
 * runs after every Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public static class Inventory
    {
        private static List<Type> m_ItemTypes;
        /// <summary>
        /// Built lazily on first read by scanning the assembly that holds Item for every subclass,
        /// then sorted by short type name; the cached list is returned on every later read and is
        /// never rebuilt.
        /// </summary>
        public static List<Type> ItemTypes
        {
            get
            {
                if (m_ItemTypes == null)
                {
                    m_ItemTypes = new List<Type>();
                    var assem = Assembly.GetAssembly(typeof(Item));
                    var types = assem.GetTypes();
                    foreach (var type in types)
                        if (type.IsSubclassOf(typeof(Item)))
                            m_ItemTypes.Add(type);
                    m_ItemTypes.Sort((t1, t2) => { return String.Compare(t1.Name, t2.Name); });
                }
                return m_ItemTypes;
            }
        }
        /// <summary>
        /// Orders items by ItemType first and ItemName second, with null items placed after every
        /// non-null item.
        /// </summary>
        private class ItemComparer : IComparer<Item>
        {
            public int Compare(Item x, Item y)
            {
                if (x == null)
                    return 1;
                if (y == null)
                    return -1;

                //must compare type first, and type, due to structure of bit values, will take control of the comparison
                int typeOrder = (int)x.Type - (int)y.Type;
                int nameOrder = x.ItemName.CompareTo(y.ItemName);
                nameOrder = MathHelper.Clamp(nameOrder, -1, 1); //for safety we support >2 character comparisons, and this clamps us down to -1 to 1.
                // For example, a type difference of 1 with names ordering -1 gives 65536 - 1 =
                // 65535, still positive, so the name can only decide between items of equal type.
                return (typeOrder << 16) + nameOrder; //type in n'th binary position, name in 0th position
            }
        }
        private static ItemComparer m_ItemComparer = new ItemComparer();
        public static List<Item> Items = new List<Item>();
        public static List<Type> DiscoveredTypes = new List<Type>();
        public static Item WieldedItem;
        /// <summary>
        /// Starts with five null slots; code elsewhere in this class treats null as an empty slot
        /// and never grows or shrinks the list.
        /// </summary>
        public static List<Item> Quickslots = new List<Item>(5) { null, null, null, null, null };

        /// <summary>
        /// Equippables are added and equipped at once; wieldables that form a new entry also take a
        /// free quickslot and become wielded.
        /// </summary>
        public static void Add(Item item)
        {
            // Keeps the incoming reference so the code can tell whether it became a new entry or
            // was merged into an existing one.
            var equipCopy = item;
            if (item.Type == MetroidGame.ItemType.Equippable)
            {
                Items.Add(item);
                item.IsEquipped = true;
            }
            else if (item.Type == MetroidGame.ItemType.Wieldable)
            {
                if (item.Quantity == null)
                    Items.Add(item);
                else
                    item = AddOrCombineInternal(item);

                // Differs only when AddOrCombineInternal merged the item into an existing stack,
                // and the original was pooled; such a stack already has its place, so no quickslot
                // is taken.
                if (equipCopy == item)
                {
                    PutInAvailableQuickslot(item);
                    WieldedItem = item;
                }
            }
            else
            {
                AddOrCombineInternal(item);
            }
            Sort();
        }
        public static void Clear()
        {
            WieldedItem = null;
            for (int i = 0; i < Quickslots.Count; i++)
                Quickslots[i] = null;

            // Runs backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                ObjectPool.GiveBack(Items[i]);
                Items.RemoveAt(i);
            }
        }
        public static bool Contains(Type itemType, int quantity)
        {
            int count = 0;
            foreach (var item in Items)
            {
                if (item.GetType() == itemType)
                {
                    // A stack whose Quantity is -1 meets any requested amount, whatever the other
                    // stacks hold.
                    if (item.Quantity == -1)
                        return true;
                    // An entry with no quantity counts as one item.
                    count += (item.Quantity ?? 1);
                }
            }
            return count >= quantity;
        }
        public static int CountEquipped(Type itemType)
        {
            int count = 0;
            foreach (var item in Items)
                if (item.GetType() == itemType)
                    if (item.IsEquipped ?? false)
                        count++;
            return count;
        }
        /// <summary>
        /// The index skips items that sit in a quickslot. For example, with Items [A, B, C] and B
        /// in a quickslot, index 0 gives A, 1 gives C, and 2 gives null.
        /// </summary>
        public static Item GetNonQuickslotItemByIndex(int index)
        {
            int bigIndex = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if ((Items[i] != null) && (Quickslots.Contains(Items[i])))
                    continue;
                else
                {
                    if (index == bigIndex)
                        return Items[i];
                    bigIndex++;
                }
            }
            return null;
        }
        /// <summary>
        /// Takes removeItem.Quantity units from entries of the same runtime type, walking backwards
        /// so removals don't disturb the loop.
        /// </summary>
        public static void Remove(Item removeItem)
        {
            int quantity = removeItem.Quantity.Value;
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].GetType() == removeItem.GetType())
                {
                    if (Items[i].Quantity == null)
                    {
                        quantity--;
                        RemoveInternal(i);
                    }
                    else
                    {
                        if (Items[i].Quantity == -1)
                            return;
                        // For example, a stack of 2 with 5 to remove drops to -3; the lines below
                        // carry 3 on to earlier entries and remove this one. A stack of 5 with 3
                        // to remove keeps 2 and the method returns.
                        Items[i].Quantity = Items[i].Quantity - quantity;
                        quantity = 0;
                        if (Items[i].Quantity <= 0)
                        {
                            quantity += -Items[i].Quantity.Value;
                            RemoveInternal(i);
                        }
                    }
                    if (quantity <= 0)
                        return;
                }
            }
        }
        /// <summary>
        /// Merges into the first entry of the same runtime type, and -1 on either side makes the
        /// result -1. The incoming item goes back to the pool, so callers must use the returned
        /// reference from then on.
        /// </summary>
        private static Item AddOrCombineInternal(Item item)
        {
            foreach (var invItem in Items)
            {
                if (item.GetType() == invItem.GetType())
                {
                    if ((item.Quantity == -1) || (invItem.Quantity == -1))
                    {
                        invItem.Quantity = -1;
                        ObjectPool.GiveBack(item);
                        return invItem;
                    }
                    else
                    {
                        invItem.Quantity += item.Quantity.Value;
                        ObjectPool.GiveBack(item);
                        return invItem;
                    }
                }
            }
            Items.Add(item);
            return item;
        }
        private static void RemoveInternal(int index)
        {
            if (Items[index].Type == MetroidGame.ItemType.Equippable)
            {

                if (Items[index].IsEquipped.Value)
                {
                    Items[index].IsEquipped = false;
                }
            }
            // These references are cleared before the entry is pooled, so neither the wielded slot
            // nor a quickslot keeps pointing at a recycled object.
            if (WieldedItem == Items[index])
                WieldedItem = null;
            for (int i = 0; i < Quickslots.Count; i++)
                if (Quickslots[i] == Items[index])
                    Quickslots[i] = null;
            ObjectPool.GiveBack(Items[index]);
            Items.RemoveAt(index);
        }
        /// <summary>
        /// Fills the first empty slot; when all five are taken the item is left out of the
        /// quickslots.
        /// </summary>
        private static void PutInAvailableQuickslot(Item item)
        {
            for (int i = 0; i < Quickslots.Count; i++)
            {
                if (Quickslots[i] == null)
                {
                    Quickslots[i] = item; return;
                }
            }
        }
        public static void Sort()
        {
            Items.Sort(m_ItemComparer);
        }
    }
}
