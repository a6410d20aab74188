/*
 * Lays menu items out in a vertical column and maps gamepad and keyboard input to menu actions.
 * The constructor registers HandleInput and Update as components. While Enabled, each input pass
 * feeds four direction repeat handlers, and single presses either select the current item or raise
 * OnMenuBack. Update calls UpdateMenuEnabledState every frame.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace TalneTix.GameFramework
{
	public class ListMenu : Menu
	{
		#region Members
		/// <summary>
		/// Invoked on a single press of B or Escape; while null, going back does nothing.
		/// </summary>
		public Action OnMenuBack;
		/// <summary>
		/// Anchor of the column: the X of every item and the Y of the first one.
		/// </summary>
		public Vector2 Position = new Vector2(.5f, .5f);
		#endregion

		#region Construction
		public ListMenu(GameObject parent)
			: base(parent)
		{
			AddComponent(new InputHandlerComponent(HandleInput));
			AddComponent(new UpdateableComponent(Update));
		}
		#endregion

		public override void UpdateLayout()
		{
			float yPos = Position.Y;
			// Set up the items
			for (int i = 0; i < ItemRoot.Children.Count; )
			{
				MenuItem item = ItemRoot.Children[i] as MenuItem;
				// Each item sits at the running sum of earlier heights; with heights 0.1 and 0.2
				// from Y 0.5, items land at 0.5 and 0.6. Every ItemRoot child must be a MenuItem,
				// or the as-cast yields null here.
				item.Position = new Vector2(Position.X, yPos);

				yPos += item.Size.Y;
				i++;
			}
		}

		private void HandleInput(InputContext inputContext)
		{
			if (!Enabled)
				return;

			// The held state is passed, not a single press, together with the game time; stick,
			// D-pad, WASD and arrow keys all count.
			bool nextItemActionPressed = 
				inputContext.IsDown(Buttons.LeftThumbstickDown, Game.PrimaryPlayer) ||
				inputContext.IsDown(Buttons.DPadDown, Game.PrimaryPlayer) ||
				inputContext.IsDown(Keys.S) ||
				inputContext.IsDown(Keys.Down);
			m_NextItemRepeatHandler.UpdateInput(inputContext.CurrentGameTime, nextItemActionPressed);

			bool previousItemActionPressed =
				inputContext.IsDown(Buttons.LeftThumbstickUp, Game.PrimaryPlayer) ||
				inputContext.IsDown(Buttons.DPadUp, Game.PrimaryPlayer) ||
				inputContext.IsDown(Keys.W) ||
				inputContext.IsDown(Keys.Up);
			m_PreviousItemRepeatHandler.UpdateInput(inputContext.CurrentGameTime, previousItemActionPressed);

			bool incrementActionPressed =
				inputContext.IsDown(Buttons.LeftThumbstickRight, Game.PrimaryPlayer) ||
				inputContext.IsDown(Buttons.DPadRight, Game.PrimaryPlayer) ||
				inputContext.IsDown(Keys.D) ||
				inputContext.IsDown(Keys.Right);
			m_IncrementRepeatHandler.UpdateInput(inputContext.CurrentGameTime, incrementActionPressed);

			bool decrementActionPressed =
				inputContext.IsDown(Buttons.LeftThumbstickLeft, Game.PrimaryPlayer) ||
				inputContext.IsDown(Buttons.DPadLeft, Game.PrimaryPlayer) ||
				inputContext.IsDown(Keys.A) ||
				inputContext.IsDown(Keys.Left);
			m_DecrementRepeatHandler.UpdateInput(inputContext.CurrentGameTime, decrementActionPressed);

			if (inputContext.IsSinglePress(Buttons.A, Game.PrimaryPlayer) ||
				inputContext.IsSinglePress(Keys.Space) ||
				inputContext.IsSinglePress(Keys.Enter))
			{
				DoSelectedItemAction();
			}

			if (inputContext.IsSinglePress(Buttons.B, Game.PrimaryPlayer) || 
				inputContext.IsSinglePress(Keys.Escape))
			{
				if (OnMenuBack != null)
				{
					OnMenuBack();
				}
			}
		}

		private void Update(GameTime gameTime)
		{
			UpdateMenuEnabledState();
		}
	}
}
