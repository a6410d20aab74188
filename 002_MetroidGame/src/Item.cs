/*
 * Base for pooled inventory items. Subclass constructors set the definition data, and Initialize
 * resets the runtime state. Weapons override the fire callbacks, spend ammunition through
 * DecrementQuantity, and leave the inventory through RemoveFromInventoryIfEmpty. Equipping is a
 * three-state flag whose setter runs OnEquip or OnUnequip once per change, and discovery is
 * tracked per item type in Inventory's shared set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalneTix.GameFramework;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
	public class Item : IPooledObject
	{
		// Definition data
		public ItemType Type;
		public string ItemName;
		public string Description;
		public int? Quantity;
		public bool CanOnlyEquipOne;
		public string SheetTextureName;
		public int LowAmmoWarningThreshold;

		// Runtime states
		private bool m_EquipEffectsApplied = false;
		private bool? m_IsEquipped = null;
		public bool? IsEquipped
		{
			get { return m_IsEquipped; }
			set
			{
				// A one-only item is forced to false when any item of its type is already
				// equipped, and OnUnequip is not run.
				if(value == true && CanOnlyEquipOne && Inventory.CountEquipped(GetType()) > 0)
				{
					m_IsEquipped = false;
					return;
				}

				m_IsEquipped = value;
				// m_EquipEffectsApplied makes the effects run once per transition. A null value
				// triggers neither effect.
				if (m_IsEquipped.HasValue)
				{
					if (m_IsEquipped.Value && !m_EquipEffectsApplied)
					{
						OnEquip();
						m_EquipEffectsApplied = true;
					}
					else if (!m_IsEquipped.Value && m_EquipEffectsApplied)
					{
						OnUnequip();
						m_EquipEffectsApplied = false;
					}
				}
			}
		}

		public virtual float CooldownTime
		{ get { return 0f; } }

		public Rectangle ItemDropInset = new Rectangle(0, 0, (int)Tile.SIZE.X, (int)Tile.SIZE.Y);
		public float ItemDropScale = 1f;

		private Type m_InstanceType = null;
		public bool IsDiscovered
		{
			// Discovery is keyed on the runtime type, so discovering one instance marks every item
			// of that class.
			get { return Inventory.DiscoveredTypes.Contains(m_InstanceType); }
			set
			{
				if(value)
				{
					if(!Inventory.DiscoveredTypes.Contains(m_InstanceType))
						Inventory.DiscoveredTypes.Add(m_InstanceType);
				}
				else
					Inventory.DiscoveredTypes.Remove(m_InstanceType);
			}
		}

		public static T Take<T>(int? quantity = null) where T: Item, new()
		{
			T item = ObjectPool.Take<T>();
			item.Quantity = quantity;
			item.IsEquipped = null;
			return item;
		}

		protected GameStateComponent m_GameState = null;

		public Item()
		{
			m_InstanceType = GetType();
		}

		public virtual void OnFirePressed(FireEventArgs e) { }

		public virtual void OnFireHeld(FireEventArgs e) { }

		public virtual void OnFireReleased(FireEventArgs e) { }

		public virtual void OnPeriodicFire(FireEventArgs e) { }

		public virtual void OnPickup()
		{
			IsDiscovered = true;
		}

		private Player m_CachedPlayer = null;
		protected Player m_Player
		{
			get
			{
				if (m_CachedPlayer == null && m_GameState != null)
					m_CachedPlayer = m_GameState.Player;
				return m_CachedPlayer;
			}
		}

		private World m_CachedWorld = null;
		protected World m_World
		{
			get
			{
				if (m_CachedWorld == null && m_GameState != null)
					m_CachedWorld = m_GameState.World;
				return m_CachedWorld;
			}
		}

		public virtual void Use() { }
		
		protected virtual void DecrementQuantity()
		{
			// A null quantity is never decremented. The warning fires once the count reaches the
			// threshold and again on each later use; with a threshold of 5, going from 6 to 5
			// warns.
			if (Quantity > 0 && Quantity.HasValue)
			{
				Quantity--;
				if (Quantity <= LowAmmoWarningThreshold && Quantity != null && LowAmmoWarningThreshold > 0)
					m_GameState.InventoryHud.DoLowAmmoWarning();
			}
		}

		protected virtual void RemoveFromInventoryIfEmpty()
		{
			if (Quantity <= 0 && Quantity.HasValue)
				Inventory.Remove(this);
		}

		private int? m_InitialQuantity = null;

		public virtual void Initialize(GameObject temporaryParent)
		{
			// The first call, before any game state is attached, remembers Quantity. Later calls
			// restore that remembered value.
			if (m_GameState == null)
				m_InitialQuantity = Quantity;
			else
				Quantity = m_InitialQuantity;

			// The applied flag is cleared first, so setting an equippable item to false here does
			// not run OnUnequip.
			m_EquipEffectsApplied = false;
			m_GameState = temporaryParent.GameState();
			if (Type == ItemType.Equippable)
				IsEquipped = false;
		}

		virtual protected void OnEquip() { }

		virtual protected void OnUnequip() { }
	}
}
