/*
 * Modal prompt screen made of a dark backdrop sprite, wrapped message text and a button hint,
 * added to a ScreenManager's inactive screens. Input is handled only while its GameScreenComponent
 * is on top: A, Enter or Space call OnConfirm, and B or Escape call OnCancel, each only when set.
 * Screen transitions drive the alpha of the text and backdrop together.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
	public class PromptPopup : GameObject
	{
		public Action OnConfirm;
		public Action OnCancel;

		private GameScreenComponent m_Screen;
		private TextComponent m_Text;
		private SpriteComponent m_PopupBackground;
		
		private ButtonText m_ButtonText;
		private string m_ButtonHintText;

		public SpriteFont ButtonsFont
		{
			get
			{
				return m_ButtonText.TextFont;
			}
			// Resizes the hint to the new font's natural size, then sets the stored hint text
			// again so it is rebuilt with that font.
			set
			{
				m_ButtonText.TextFont = value;
				m_ButtonText.TextSize = TextComponent.GetNaturalSize(m_ButtonText.TextFont, Game.GraphicsDevice);

				m_ButtonText.SetText(m_ButtonHintText);
			}
		}
		public SpriteFont Font
		{
			get
			{
				return m_Text.Font;
			}
			set
			{
				m_Text.Font = value;
				m_Text.Size = TextComponent.GetNaturalSize(m_Text.Font, Game.GraphicsDevice);
			}
		}

		public PromptPopup(
			ScreenManager screenManager,
			string message,
			Action onConfirm,
			Action onCancel,
			string buttonText)
			:
			base("PromptPopup")
		{
			// GetContentManager and Game below search this object and its ancestors, so a
			// ContentManagerComponent and a game must be reachable by then.
			screenManager.InactiveScreens.Add(this);

			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = 0.15f;
			m_Screen.TransitionOffTime = 0.15f;
			m_Screen.OnTransitionChanged = OnTransitionChanged;
			this.AddComponent(m_Screen);

			this.AddComponent(new InputHandlerComponent(HandleInput));
			this.AddComponent(new UpdateableComponent(OnUpdate));

			OnConfirm = onConfirm;
			OnCancel = onCancel;

			m_PopupBackground = new SpriteComponent();
			m_PopupBackground.Alpha = 1.0f;
			m_PopupBackground.Position = new Vector2(0.5f, 0.5f);
			m_PopupBackground.Size = new Vector2(1, 1);
			m_PopupBackground.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
			m_PopupBackground.Tint = new Vector4(0, 0, 0, 0.88f);
			this.AddComponent(m_PopupBackground);

			m_Text = new TextComponent();
			m_Text.Color = Microsoft.Xna.Framework.Color.White;
			m_Text.Font = GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
			m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
			m_Text.IsShadowed = false;
			m_Text.Position = new Vector2(0.5f, 0.4f);
			m_Text.Size = TextComponent.GetNaturalSize(m_Text.Font, this.Game.GraphicsDevice);
			m_Text.TextBuilder.Append(message);
			m_Text.WrapText(40);
			this.AddComponent(m_Text);

			m_ButtonText = new ButtonText(this);
			m_ButtonText.Position = new Vector2(0.5f, 0.55f);
			m_ButtonText.IsShadowed = false;
			m_ButtonHintText = buttonText;
			m_ButtonText.SetText(m_ButtonHintText);
		}

		private void OnUpdate(GameTime gameTime)
		{
		}

		private void HandleInput(InputContext inputContext)
		{
			// While another screen covers this one, presses are ignored so only the top screen
			// reacts.
			if (!m_Screen.IsOnTop)
			{
				return;
			}
			// Gamepad buttons are checked for Game.PrimaryPlayer only. The confirm and cancel
			// checks are independent, so a confirm and a cancel press in the same update call both
			// callbacks, confirm first.
			if (inputContext.IsSinglePress(Buttons.A, Game.PrimaryPlayer) ||
				inputContext.IsSinglePress(Keys.Enter) ||
				inputContext.IsSinglePress(Keys.Space))
			{
				if (OnConfirm != null)
				{
					OnConfirm();
				}
			}
			if (inputContext.IsSinglePress(Buttons.B, Game.PrimaryPlayer) ||
				inputContext.IsSinglePress(Keys.Escape))
			{
				if (OnCancel != null)
				{
					OnCancel();
				}
			}
		}
	
		private void OnTransitionChanged(
			float transitionPosition)
		{
			// Both alphas take the transition position directly, so backdrop and message fade in
			// step; the button hint is not faded here.
			m_Text.Alpha = transitionPosition;
			m_PopupBackground.Alpha = transitionPosition;
		}

	}
}
