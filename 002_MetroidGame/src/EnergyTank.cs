/*
 * An instant pickup that raises maximum health by 100, adds 100 health, and then marks its type as
 * discovered.
 */
using System;

namespace MetroidGame
{
	public class EnergyTank : Item
	{
        public EnergyTank()
			: base ()
		{
			Description = "";
			IsEquipped = null;
			ItemName = "Energy Tank";
			Type = ItemType.Instant;
			Quantity = 1;
			SheetTextureName = "EnergyTank";
		}

		public override void OnPickup()
		{
			m_GameState.HealthMax += 100;
			m_GameState.AddHealth(100);
			base.OnPickup();
		}
	}
}
