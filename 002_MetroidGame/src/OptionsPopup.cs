/*
 * Builds a popup screen with a dark panel, an "Options" title and a two-item menu that adjusts
 * music and sound-effect volume. The popup adds itself to the screen manager's inactive screens.
 * The screen component's transition callback fades the panel and title and turns the menu on or
 * off. Input is read only while the popup is the top screen, and Escape, B, Back or the menu's
 * back action all close it.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class OptionsPopup : GameObject
	{
		// ========== CONSTANT DEFINITIONS ==========
		const float PANEL_ALPHA = 0.95f;

		// ========== MEMBER FIELD DECLARATIONS ==========
		GameScreenComponent? m_Screen;
		Sprite? m_Panel;
		Text? m_Title;
		ListMenu? m_Menu;
		SavedStateComponent? m_SavedState;

		// ========== CONSTRUCTORS ==========
		public OptionsPopup( ScreenManager screenManager ) : base( "OptionsPopup" )
		{
			screenManager.InactiveScreens.Add( this );

			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = 0.08f;
			m_Screen.TransitionOffTime = 0.08f;
			m_Screen.PreserveOnRemoval = true;
			m_Screen.OnTransitionChanged = OnTransitionChanged;
			AddComponent( m_Screen );
			AddComponent( new InputHandlerComponent( HandleInput ) );
			AddComponent( new UpdateableComponent( OnUpdate ) );

			m_Panel = new Sprite( this );
			m_Panel.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
			m_Panel.C.Alpha = PANEL_ALPHA;
			m_Panel.C.GroupId = 0;
			m_Panel.C.Position = new Vector2( 0.5f, 0.5f );
			m_Panel.C.Size = new Vector2( 0.8652344f, 0.78125f );
			m_Panel.C.Texture = Content.Load<Texture2D>( "GameFrameworkContent/Textures/1PixelBlack" );

			m_Title = new Text( this );
			m_Title.C.Color = Color.White;
			m_Title.C.CoordinateSystem = CoordinateSystem2d.Homogenous;
			m_Title.C.Font = GetContentManager().Load<SpriteFont>( "Content/Fonts/HudFont" );
			m_Title.C.GroupId = 0;
			m_Title.C.HorizontalAlignment = TextHorizontalAlignment.Center;
			m_Title.C.IsShadowed = false;
			m_Title.C.Position = new Vector2( 0.5f, 0.29575893f );
			m_Title.C.Size = 0.046666667f;
			m_Title.C.TextBuilder.Append( "Options" );

			m_SavedState = this.SavedState();

			m_Menu = new ListMenu( this ) { Position = new Vector2( 0.5f, 0.4f ) };
			var font = GetContentManager().Load<SpriteFont>( "Content/Fonts/HudFont" );
			const float fontSize = 0.036f;
			// Music volume is read from and written to the saved state, and each change plays the
			// menu move sound.
			new SimpleFloatMenuItem( m_Menu, "Music Volume: " ) { Font = font, FontSize = fontSize, Value = m_SavedState.MusicVolume, OnChanged = v => { m_SavedState.MusicVolume = v; SoundBank.Play( "MenuMove" ); } };
			// Sound volume goes straight to the global SoundEffect.MasterVolume, so it affects
			// every sound effect, not just this menu.
			new SimpleFloatMenuItem( m_Menu, "Sound Volume: " ) { Font = font, FontSize = fontSize, Value = SoundEffect.MasterVolume, OnChanged = v => { SoundEffect.MasterVolume = v; SoundBank.Play( "MenuMove" ); } };
			// Runs after both items are added so the selection states cover them.
			m_Menu.UpdateItemSelectedStates();
			m_Menu.OnItemChanged = () => SoundBank.Play( "MenuMove" );
			m_Menu.OnMenuBack = Close;
			m_Menu.TransitionOn();
		}

		// ========== PRIVATE FUNCTIONS ==========
		void Close()
		{
			SoundBank.Play( "MenuClose" );
			// Asks the screen manager to transition the popup off and transitions the menu off
			// too, so both fade together.
			Game.ScreenManager.TransitionPopupOff( this );
			m_Menu?.TransitionOff();
		}

		void OnUpdate( GameTime gameTime )
		{

		}

		void HandleInput( InputContext inputContext )
		{
			// Ignores input while another screen is above this popup, so an Escape meant for that
			// screen does not close this one.
			if (m_Screen!.IsOnTop == false) return;
			if (inputContext.IsSinglePress( Keys.Escape ) || inputContext.IsSinglePress( Buttons.B ) || inputContext.IsSinglePress( Buttons.Back ))
			{
				Close();
			}
		}

		void OnTransitionChanged( float transitionPosition )
		{
			// The transition position scales both alphas. At 0.5 the panel is 0.475 opaque and the
			// title 0.5; at 1 the panel stops at PANEL_ALPHA.
			m_Panel!.C.Alpha = transitionPosition * PANEL_ALPHA;
			m_Title!.C.Alpha = transitionPosition;
			if (m_Screen!.TransitionState == ScreenTransitionState.TransitioningOn)
			{
				m_Menu!.TransitionOn();
			}
			else if (m_Screen.TransitionState == ScreenTransitionState.TransitioningOff)
			{
				m_Menu!.TransitionOff();
			}
		}
	}
}
