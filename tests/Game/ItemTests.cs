/*
 * Plays short sequences in a new game to check items: weapon wielding and quickslots, muzzle
 * flashes, recipe cooking and the item grid in the pause popup. It also covers pooled drops,
 * pickups, saved-state round trips, and win and death counts. Inventory, DiscoveredTypes and
 * SoundEffect.MasterVolume are static, and the tests read and set them directly. Tests that open
 * the pause popup close it again and run frames, so the next test starts without it.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class ItemTests
    {
        private readonly GameFixture m_Fixture;

        public ItemTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void WeaponsAreWieldedPutInQuickslotsAndSwitchedWithTheNumberKeys()
        {
            GameStateComponent state = m_Fixture.StartNewGame();
            // A new game starts out wielding plain bullets from the first quickslot.
            Item bullets = Inventory.WieldedItem;
            Assert.IsType<BulletsItem>(bullets);
            Assert.Same(bullets, Inventory.Quickslots[0]);

            // Take creates chain bullets with a quantity of 25, and adding them wields them and
            // fills the second slot.
            Item chain = Item.Take<ChainBullets>(25);
            Inventory.Add(chain);
            Assert.Same(chain, Inventory.WieldedItem);
            Assert.Same(chain, Inventory.Quickslots[1]);

            // D1 selects quickslot 0 again.
            m_Fixture.Press(state.InventoryHud, Keys.D1);
            Assert.Same(bullets, Inventory.WieldedItem);
            // The quickslot's icon is among the components drawn this frame.
            m_Fixture.RunFrames(1);
            // The matching slot is the one whose icon shows the bullets' sheet texture.
            ItemSlotUi slot = GameFixture.All<ItemSlotUi>(state.InventoryHud).First(s => s.Icon.SheetTextureName == bullets.SheetTextureName);
            // Being in the locator's Renderable2dComponent list is what counts as drawn here.
            var drawn = m_Fixture.Game.Locator.GetComponents(typeof(Renderable2dComponent));
            Assert.Contains(slot.Icon.Components.OfType<SpriteComponent>().First(), drawn);
            // More of a held weapon adds to its ammo rather than taking another slot.
            Inventory.Add(Item.Take<ChainBullets>(5));
            // The 5 added rounds join the same item, so 25 + 5 = 30.
            Assert.Equal(30, chain.Quantity);
            // Still two occupied slots: bullets and chain bullets.
            Assert.Equal(2, Inventory.Quickslots.Count(q => q != null));
        }

        [Fact]
        public void AShotsMuzzleFlashGoesBackToThePoolWhenItsAnimationEnds()
        {
            GameStateComponent state = m_Fixture.StartNewGame();
            // Left Control fires, which adds a muzzle flash under the player.
            m_Fixture.Press(state.Player, Keys.LeftControl);
            Assert.NotEmpty(GameFixture.All<MuzzleFlash>(state.Player));
            m_Fixture.RunFrames(10);
            // Ten frames outlast the flash's animation, after which it no longer hangs under the
            // player.
            Assert.Empty(GameFixture.All<MuzzleFlash>(state.Player));
        }

        [Fact]
        public void TheRecipesPanelCooksTheHighlightedRecipeWhenItsIngredientsAreHeld()
        {
            m_Fixture.StartNewGame();
            // Two shells are added here, and none remain after Silicate is cooked.
            Item shells = Item.Take<CrawlerShell>(2);
            Inventory.Add(shells);
            // I opens the pause popup on its inventory tab.
            m_Fixture.Press(m_Fixture.Screen<GameplayScreen>(), Keys.I);
            // Thirty frames let the popup finish opening.
            m_Fixture.RunFrames(30);
            RecipesUi panel = GameFixture.All<RecipesUi>(m_Fixture.Game.ScreenManager.Popups).Single();
            Assert.True(panel.IsVisible);

            // Lists the recipes that use shells, and focus lets the panel take key presses.
            panel.SetFrom(shells);
            Assert.True(panel.HasRecipes());
            panel.HasFocus = true;
            // The shell recipes: Crawler Beam (needs Phosphor too, so it cannot be cooked yet),
            // then Silicate.
            m_Fixture.Press(panel, Keys.Enter);
            // Enter on the first recipe cooks nothing while Phosphor is missing.
            Assert.False(Inventory.Contains(typeof(CrawlerBeam), 1));
            m_Fixture.Press(panel, Keys.Down);
            m_Fixture.Press(panel, Keys.Enter);

            Assert.True(Inventory.Contains(typeof(Silicate), 1));
            // Cooking Silicate used up the shells.
            Assert.False(Inventory.Contains(typeof(CrawlerShell), 1));

            // Escape closes the popup, and 30 frames let it finish closing.
            m_Fixture.Press(GameFixture.All<PausePopup>(m_Fixture.Game.ScreenManager.Popups).Single(), Keys.Escape);
            m_Fixture.RunFrames(30);
        }

        [Fact]
        public void ConfirmOnAnUnsetEquippableKeepsTheGridGoingAndEmptySlotsAreNotHighlighted()
        {
            m_Fixture.StartNewGame();
            LavaSuit suit = Item.Take<LavaSuit>();
            Inventory.Add(suit);
            // IsEquipped is nullable, and null is its unset state.
            suit.IsEquipped = null;
            m_Fixture.Press(m_Fixture.Screen<GameplayScreen>(), Keys.I);
            m_Fixture.RunFrames(30);
            ItemGridUi grid = GameFixture.All<ItemGridUi>(m_Fixture.Game.ScreenManager.Popups).Single();
            // The suit is the grid's selection on opening, read by reflection through a private
            // method.
            Assert.Same(suit, GameFixture.Invoke(grid, "GetSelectedItem"));

            m_Fixture.Press(grid, Keys.Enter);
            // Enter leaves the suit unset rather than setting it.
            Assert.Null(suit.IsEquipped);

            Inventory.WieldedItem = null;
            // With nothing wielded, one frame lets the grid redraw before its slots are checked.
            m_Fixture.RunFrames(1);
            Assert.DoesNotContain(GameFixture.All<ItemSlotUi>(grid), s => s.IsBackgroundSelected);

            m_Fixture.Press(GameFixture.All<PausePopup>(m_Fixture.Game.ScreenManager.Popups).Single(), Keys.Escape);
            m_Fixture.RunFrames(30);
        }

        [Fact]
        public void AReusedDropKeepsItsScaledSize()
        {
            m_Fixture.StartNewGame();
            var drop = ObjectPool.Take<ItemDrop<Silicate>>();
            Microsoft.Xna.Framework.Vector2 size = drop.Sprite.Size;
            ObjectPool.GiveBack(drop);
            // After GiveBack, the next Take returns the same instance.
            Assert.Same(drop, ObjectPool.Take<ItemDrop<Silicate>>());
            Assert.Equal(size, drop.Sprite.Size);
            // Both the sprite and the entity's collision box keep the size from the first take.
            Assert.Equal(size, drop.Entity.Box.Size);
        }

        /// <summary>Puts a pickup of the item in the player's room, under the player.</summary>
        private void PickUp<T>(GameStateComponent state) where T : Item, new()
        {
            Room room = state.World.GetRoomFromPixel(state.Player.Position);
            ItemPickup pickup = ItemPickup.Create<T>(room);
            // Centres the pickup on the player: with a 64-pixel tile and the player at (100, 100),
            // it spans (68, 68) to (132, 132).
            pickup.SetWorldRectangle(state.Player.Entity.Position - Tile.SIZE / 2, Tile.SIZE);
            // A power-up pauses the game briefly for its jingle.
            m_Fixture.RunFrames(30);
        }

        [Fact]
        public void PickupsRaiseMaxHealthHealRevealTheMapAndTheLavaSuitHalvesLavaDamage()
        {
            GameStateComponent state = m_Fixture.StartNewGame();
            int maxHealth = state.HealthMax, health = state.Health;

            PickUp<EnergyTank>(state);
            // An energy tank adds 100 to max health and marks its type as discovered.
            Assert.Equal(maxHealth + 100, state.HealthMax);
            Assert.Contains(typeof(EnergyTank), Inventory.DiscoveredTypes);

            PickUp<EnergyCharge>(state);
            // Compared with the health the game started with.
            Assert.True(state.Health > health);

            PickUp<Map>(state);
            // The map marks every room in the grid as discovered.
            Assert.All(state.World.Rooms.Cast<Room>().Where(r => r != null), r => Assert.True(r.Discovered));

            PickUp<LavaSuit>(state);
            // The lava suit sets protection to 0.5, half the lava damage.
            Assert.Equal(0.5f, state.LavaProtection);
        }

        [Fact]
        public void SavedStateRoundTripsDeathsWinsDiscoveredItemsAndVolumes()
        {
            var saved = m_Fixture.Game.RootGameObject.Find<SavedStateComponent>();
            saved.Deaths = 7;
            saved.Wins = 2;
            Inventory.DiscoveredTypes.Clear();
            Inventory.DiscoveredTypes.Add(typeof(Textile));
            Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = 0.3f;
            // Saves the values and then clobbers them, so LoadData must bring every one of them
            // back.
            saved.SaveData();

            saved.Deaths = 0;
            saved.Wins = 0;
            Inventory.DiscoveredTypes.Clear();
            Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = 1f;
            saved.LoadData();

            Assert.Equal(7, saved.Deaths);
            Assert.Equal(2, saved.Wins);
            Assert.Equal(new[] { typeof(Textile) }, Inventory.DiscoveredTypes);
            // The volume is compared to three decimal places.
            Assert.Equal(0.3f, Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume, 3);
        }

        [Fact]
        public void ReachingTheWinRoomCountsAWinAndDyingCountsADeath()
        {
            GameStateComponent state = m_Fixture.StartNewGame();
            var saved = m_Fixture.Game.RootGameObject.Find<SavedStateComponent>();
            int wins = saved.Wins, deaths = saved.Deaths;

            // Single requires exactly one win room.
            Room win = state.World.Rooms.Cast<Room>().Single(r => r != null && r.Definition.IsWinRoom);
            state.Player.Entity.Position = win.CenterPixel;
            // Two frames let the player's arrival in the win room register.
            m_Fixture.RunFrames(2);
            Assert.Equal(wins + 1, saved.Wins);
            Assert.True(state.WinRoomFound);

            m_Fixture.StartNewGame();
            // A second new game where zero health and 80 frames let the death play out and return
            // to the main menu.
            state.Health = 0;
            m_Fixture.RunFrames(80);
            Assert.Equal(deaths + 1, saved.Deaths);
            Assert.NotNull(m_Fixture.Screen<MainMenuScreen>());
        }
    }
}
