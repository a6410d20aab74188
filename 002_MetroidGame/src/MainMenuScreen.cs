/*
 * Builds the title screen. It registers itself with the screen manager, creates the main list menu
 * and a hidden debug menu holding a map seed item, and creates a 2D camera if none exists.
 * Starting a game calls SetUpNewGame, which tears down any earlier session through ClearWorld,
 * builds a World with WorldBuilder, creates the Player and stocks the starting inventory before
 * moving to GameplayScreen. Input is accepted only while the screen is on top and far enough into
 * its transition. The F5 to F7 debug keys also need DebugCommandsEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class MainMenuScreen : GameObject
	{
		#region Constructors

		public MainMenuScreen(ScreenManager screenManager) : 
				base("MainMenuScreen")
		{
			screenManager.Screens.Add(this);

			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = 0.75f;
			m_Screen.TransitionOffTime = 0.25f;
			AddComponent(m_Screen);

			AddComponent(new InputHandlerComponent(HandleInput));

			AddComponent(new UpdateableComponent(OnUpdate));

			m_GameState = this.GameState();
			m_SavedState = this.SavedState();

			m_MainMenu = new ListMenu(this);
			m_MainMenu.Position = new Vector2(0.5f, 0.40f);
			var font = base.GetContentManager().Load<SpriteFont>("Content/Fonts/HudFont");
			float fontSize = 0.046f;
			SimpleMenuItem newGame = new SimpleMenuItem(m_MainMenu, "New Game", StartGame_Click);
			newGame.Font = font;
			newGame.FontSize = fontSize;

			SimpleMenuItem debugging = null;
			// When debug commands are off, the Debug entry is never created and the menu goes from
			// New Game straight to Options.
			if (DebugSettings.DebugCommandsEnabled)
			{
				debugging = new SimpleMenuItem(m_MainMenu, "Debug", Debugging_Click);
				debugging.Font = font;
				debugging.FontSize = fontSize;
			}

			SimpleMenuItem options = new SimpleMenuItem(m_MainMenu, "Options", Options_Click);
			options.Font = font;
			options.FontSize = fontSize;

			SimpleMenuItem stats = new SimpleMenuItem(m_MainMenu, "Stats", Stats_Click);
			stats.Font = font;
			stats.FontSize = fontSize;

			SimpleMenuItem quit = new SimpleMenuItem(m_MainMenu, "Quit", Quit_Click);
			quit.Font = font;
			quit.FontSize = fontSize;

			m_MainMenu.UpdateItemSelectedStates();
			m_MainMenu.OnItemChanged = Menu_ItemChanged;
			m_MainMenu.OnMenuBack = MainMenu_Back;
			m_MainMenu.TransitionOn();

			m_DebugMenu = new ListMenu(this);
			m_DebugMenu.Position = new Vector2(0.5f, 0.45f);
			m_DebugMenu.IncrementRepeatInterval = 0.05f;
			fontSize = fontSize * 0.7f;

			SeedMenuItem seed = new SeedMenuItem(m_DebugMenu, "Random Seed: ");
			seed.Font = font;
			seed.FontSize = fontSize;
			// The debug menu edits DebugSettings.MapSeed directly, so the next world build uses
			// the chosen seed.
			seed.Value = DebugSettings.MapSeed;
			seed.OnChanged = value => 
			{
				DebugSettings.MapSeed = value;
				this.SoundBank.Play("MainMenuMove");
			};

			m_DebugMenu.UpdateItemSelectedStates();
			m_DebugMenu.OnItemChanged = Menu_ItemChanged;
			m_DebugMenu.OnMenuBack = DebugMenu_Back;
			// The debug menu stays hidden until Debugging_Click swaps it in for the main menu.
			m_DebugMenu.Hide();

			// An existing camera is kept. ClearWorld nulls it, so a later screen can create a
			// fresh one.
			if (Game.RenderManager.Camera2d == null)
			{
				Game.RenderManager.Camera2d = new Camera2dComponent()
				{
					Size = new Vector2(1536f, 896f),
				};
			}

			MediaPlayer.Stop();

			m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
		}

		#endregion

		#region Methods

		public void ClearWorld()
		{
			// Teardown runs in this order: camera, player, physics contents, world, state reset,
			// inventory, object pool, map data, builder, and finally a forced garbage collection.
			// Each reference is null-checked, so calling this on first launch is harmless.
			Game.RenderManager.Camera2d = null;

			if (m_GameState.Player != null)
			{
				m_GameState.Player.Remove();
				m_GameState.Player = null;
			}

			if (m_GameState.PhysicsSpace != null)
			{
				m_GameState.PhysicsSpace.Clear();
			}

			if (m_GameState.World != null)
			{
				m_GameState.World.Remove();
				m_GameState.World = null;
			}

			m_GameState.ResetForNewGame();

			Inventory.Clear();
			ObjectPool.Clear();

			MapDatabase.LoadOrReload();
			WorldBuilder.Clear();

			System.GC.Collect();
		}

		private void OnUpdate(GameTime gameTime)
		{
			// Input is switched off when the screen is not on top, when it is transitioning on
			// below 0.5, or when it is in any other state below 1.0. For example, a position of
			// 0.9 passes while transitioning on but blocks otherwise.
			if (!m_Screen.IsOnTop ||
					(m_Screen.TransitionState == ScreenTransitionState.TransitioningOn
							&& m_Screen.TransitionPosition < 0.5f) ||
					(m_Screen.TransitionState != ScreenTransitionState.TransitioningOn
							&& m_Screen.TransitionPosition < 1.0f))
			{
				Find<InputHandlerComponent>().IsActive = false;
				return;
			}

			Find<InputHandlerComponent>().IsActive = true;
		}

		private void HandleInput(InputContext inputContext)
		{
			// A further gate at 0.7 applies to the debug keys, on top of the check in OnUpdate.
			if (m_Screen.TransitionPosition < 0.7f)
				return;

			if (!DebugSettings.DebugCommandsEnabled)
				return;

			// F5: build a world and print its map
			if (inputContext.IsSinglePress(Keys.F5))
			{
				// F5 builds a world and leaves it in the game state without entering gameplay.
				SetUpNewGame(false);
				WorldBuilder.DebugMapPrint();
			}

			// F6: go straight to gameplay
			if (inputContext.IsSinglePress(Keys.F6))
			{
				// F6 does not call SetUpNewGame, so gameplay uses whatever world and player the
				// game state already holds, such as one built by F5.
				Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager));
			}

			// F7: start in the test world
			if (inputContext.IsSinglePress(Keys.F7))
			{
				SetUpNewGame(true);
				Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager));
			}
		}

		internal void StartGame_Click()
		{
			this.SoundBank.Play("MainMenuSelect");

			// With auto-remap on, SetUpNewGame is retried until one call completes without
			// throwing. Any exception is swallowed, and each retry starts again with ClearWorld.
			if (DebugSettings.DisableAutoRemapOnFailure)
			{
				SetUpNewGame(false);
			}
			else
			{

				while (true)
				{
					try
					{
						SetUpNewGame(false);
					}
					catch
					{
						continue;
					}

					break;
				}
			}

			Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager));
		}

		private void Debugging_Click()
		{
			this.SoundBank.Play("MainMenuSelect");
			m_MainMenu.TransitionOff();
			m_DebugMenu.SelectFirstItem();
			m_DebugMenu.TransitionOn();
		}

		private void Options_Click()
		{
			this.SoundBank.Play("MainMenuSelect");
			Game.ScreenManager.TransitionPopupOn(m_GameState.OptionsPopup);
		}

		private void Stats_Click()
		{
			this.SoundBank.Play("MainMenuSelect");
			Game.ScreenManager.TransitionPopupOn(m_GameState.StatsPopup);
		}

		private void Quit_Click()
		{
			// Save data is written before the exit request.
			m_SavedState.SaveData();
			this.SoundBank.Play("MainMenuSelect");
			Game.Exit();
		}

		private void MainMenu_Back()
		{
			// Backing out of the main menu quits, with the same save step as the Quit item.
			Quit_Click();
		}

		private void Menu_ItemChanged()
		{
			this.SoundBank.Play("MainMenuMove");
		}

		private void DebugMenu_Back()
		{
			this.SoundBank.Play("MainMenuMove");
			m_DebugMenu.TransitionOff();
			m_MainMenu.TransitionOn();
		}

		private void SetUpNewGame(bool test)
		{
			ClearWorld();

			// The physics space is created once and then reused; ClearWorld only empties it.
			if (m_GameState.PhysicsSpace == null)
			{
				m_GameState.PhysicsSpace = new PhysicsSpace2d(Game.RootGameObject);
				m_GameState.PhysicsSpace.EntitiesRoot = Game.RootGameObject;
			}

			m_GameState.World = new World(this);

			if (test)
			{
				// The builders take the World by ref and may replace the instance stored in the
				// game state.
				WorldBuilder.CreateTestWorld(ref m_GameState.World);
			}
			else
			{
				WorldBuilder.CreateWorld(ref m_GameState.World);
			}
			
			if (DebugSettings.RevealMap)
				m_GameState.World.RevealMap();

			// The World is created with this screen as its parent and Remove is called once
			// building is done. The Player gets the same treatment after being placed at the
			// world's start position. Both stay reachable through the game state.
			m_GameState.World.Remove();


			// marine player
			m_GameState.Player = new Player(this);
			
			m_GameState.Player.Position = m_GameState.World.PlayerStartPosition;
			m_GameState.Player.Remove();



			// starting inventory
			{
				// Bullets are always in the starting inventory and are marked discovered. The
				// SuperGuns setting adds the extra items.
				BulletsItem b = Item.Take<BulletsItem>(-1);
				b.IsDiscovered = true;
				Inventory.Add(b);

				if (DebugSettings.SuperGuns)
				{
					Inventory.Add(Item.Take<LavaSuit>());

					Inventory.Add(Item.Take<AmmoReplicator>(10));

					Inventory.Add(Item.Take<CrawlerShell>(5));
					Inventory.Add(Item.Take<Phosphor>(5));
					Inventory.Add(Item.Take<Silicate>(5));
					Inventory.Add(Item.Take<Textile>(5));
					
					Inventory.Add(Item.Take<ChainBullets>(50));
					Inventory.Add(Item.Take<CrawlerBeam>(10));
					Inventory.Add(Item.Take<RockGun>(20));
					Inventory.Add(Item.Take<SpreadShot>(20));
				}
			}
		}

		#endregion

		#region Private Members

		private GameScreenComponent m_Screen;

		private ListMenu m_MainMenu;
		private ListMenu m_DebugMenu;

		private GameStateComponent m_GameState;
		private SavedStateComponent m_SavedState;

		private void SeedMenuItem_Changed(int? value)
		{
			DebugSettings.MapSeed = value;
			this.SoundBank.Play("MainMenuMove");
		}

		#endregion
	}
}
