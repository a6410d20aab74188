/*
 * Plays the debug test world through the shared game to check crawling, swimming, firing, position
 * reset, death chunks and lava damage. It then fires a pooled barnacle fireball at the player
 * directly. Frames run through the fixture, and enemies are found by type in the player's current
 * room.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class EnemyTests
    {
        private readonly GameFixture m_Fixture;

        public EnemyTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void EnemiesCrawlSwimFireAndBurstIntoChunksAndLavaBurns()
        {
            // The debug test world (F7): gauntlet rooms holding every enemy and a lava pit. The
            // player is kept from harm until the lava.
            DebugSettings.PlayerInvincible = true;
            if (m_Fixture.Screen<MainMenuScreen>() == null)
                m_Fixture.Game.ScreenManager.TransitionTo(new MainMenuScreen(m_Fixture.Game.ScreenManager));
            m_Fixture.RunFrames(2);
            GameFixture.Invoke(m_Fixture.Screen<MainMenuScreen>(), "SetUpNewGame", true);
            m_Fixture.Game.ScreenManager.TransitionTo(new GameplayScreen(m_Fixture.Game.ScreenManager));
            // Thirty frames let the gameplay screen load and place the player.
            m_Fixture.RunFrames(30);
            GameStateComponent state = m_Fixture.Game.RootGameObject.Find<GameStateComponent>();
            Room room = state.World.GetRoomFromPixel(state.Player.Position);
            Crawler crawler = GameFixture.All<Crawler>(room).First();
            SpikeFish fish = GameFixture.All<SpikeFish>(room).First();
            // Each First throws if the starting room holds none of that enemy, so all three are
            // required in that room.
            FireBarnacle barnacle = GameFixture.All<FireBarnacle>(room).First();

            Vector2 crawlerStart = crawler.Position;
            // Only the sign of the starting X velocity matters, because a negative product with a
            // later velocity means the fish reversed.
            float fishDirection = fish.ShotTargetEntity.Velocity.X;
            bool fishTurned = false, fired = false;
            // Puts the player 256 pixels left of and 64 above the barnacle, giving it a target.
            state.Player.Entity.Position = barnacle.Position + new Vector2(-256, -64);
            // Runs for at most 600 frames and stops early once a fireball exists and the fish has
            // turned.
            for (int i = 0; i < 600 && !(fired && fishTurned); i++)
            {
                m_Fixture.RunFrames(1);
                fired |= GameFixture.All<MiniFireball>(room).Length > 0;
                fishTurned |= fish.ShotTargetEntity.Velocity.X * fishDirection < 0;
            }

            Assert.NotEqual(crawlerStart, crawler.Position);
            Assert.True(fired, "the barnacle did not fire");
            Assert.True(fishTurned, "the spike fish did not turn at a wall");

            // Back in its room, a crawler goes back to where the world placed it.
            Vector2 placed = crawler.ShotTargetEntity.Box.TopLeft;
            // The crawler is put back at its placed rectangle, one tile in size, and left to crawl
            // for 10 frames; ResetPosition must then bring it back within a pixel.
            crawler.SetWorldRectangle(placed, Tile.SIZE);
            m_Fixture.RunFrames(10);
            crawler.ResetPosition();
            Assert.True(Vector2.Distance(placed, crawler.ShotTargetEntity.Box.TopLeft) < 1);

            // DoDamage tells whether the hit killed the crawler: 10 does not, and a further 100
            // does.
            Assert.False(crawler.DoDamage(10));
            Assert.True(crawler.DoDamage(100));
            m_Fixture.RunFrames(3);
            // Three frames give the dead crawler time for its chunks to appear in the room.
            Assert.NotEmpty(GameFixture.All<EnemyChunk>(room));

            // The barnacle and its fireballs leave, so only the lava can hurt the player.
            barnacle.Remove();
            foreach (MiniFireball fireball in GameFixture.All<MiniFireball>(room))
                fireball.Remove();
            // PlayerInvincible is static, so it stayed set for the shared game from the start of
            // this test until this line.
            DebugSettings.PlayerInvincible = false;
            LavaTile01 lava = room.Tiles.Cast<Tile>().OfType<LavaTile01>().First();
            int health = state.Health;
            // A tile's top-left position plus half a tile gives its centre.
            state.Player.Entity.Position = room.GetTilePosition(lava.GridPosition.X, lava.GridPosition.Y) + Tile.SIZE / 2;
            m_Fixture.RunFrames(30);
            Assert.True(state.Health < health, "no lava damage");
        }

        [Fact]
        public void ABarnacleFireballPassesThePlayersDetectorAndHurtsThePlayer()
        {
            // StartNewGame returns the new game's state, and 20 frames let the game settle before
            // health is read.
            GameStateComponent state = m_Fixture.StartNewGame();
            m_Fixture.RunFrames(20);
            int health = state.Health;
            // Fired as a barnacle fires it, from two tiles left of the player's aim target.
            MiniFireball fireball = ObjectPool.Take<MiniFireball>();
            fireball.Entity.Position = state.Player.EnemyAimTarget - new Vector2(Tile.SIZE.X * 2, 0);
            // Moves at 350 pixels per second toward the player from its left.
            fireball.Entity.Velocity = new Vector2(350, 0);
            state.World.GetRoomFromPixel(state.Player.Position).Add(fireball);
            m_Fixture.RunFrames(30);
            Assert.True(state.Health < health, "the fireball did not hurt the player");
            // A null parent shows that the fireball left the room after its hit.
            Assert.Null(fireball.Parent);
        }
    }
}
