/*
 * A single-use instant item whose pickup runs the base Item pickup and then reveals the whole
 * world map.
 */
using System;

namespace MetroidGame
{
    public class Map : Item
    {
        public Map()
        {
            Description = "";
            IsEquipped = null;
            ItemName = "Map";
            Type = ItemType.Instant;
            Quantity = 1;
            SheetTextureName = "MapPickup";
        }

        public override void OnPickup()
        {
            base.OnPickup();
            m_GameState.World.RevealMap();
        }
    }
}
