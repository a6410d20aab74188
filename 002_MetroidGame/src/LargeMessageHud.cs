/*
 * Shows one centered, shadowed line of text near the bottom of the screen. It fades out over about
 * a second and a half after each DisplayMessage call.
 */
using System;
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
	public class LargeMessageHud : GameObject
	{
		Text m_Text;
		/// <summary>
		/// Fade level, running from 1 down to 0; it falls by 1 over 1.5 seconds.
		/// </summary>
		float m_Amount;

		public Vector2 Position
		{
			get
			{
				return m_Text.C.Position;
			}
			set
			{
				m_Text.C.Position = value;
			}
		}

		public LargeMessageHud( GameObject parent ) : base( "LargeMessageHud", parent )
		{
			m_Text = new Text( this );
			m_Text.C.Color = Color.White;
			m_Text.C.Alpha = 1;
			m_Text.C.Font = Content.Load<SpriteFont>( "Content/Fonts/HudFont" );
			m_Text.C.HorizontalAlignment = TextHorizontalAlignment.Center;
			m_Text.C.IsShadowed = true;
			m_Text.C.GroupId = 0;
			m_Text.C.Position = new Vector2( 0.5f, 0.9f );
			m_Text.C.Size = 0.041222222f;
			Add( new UpdateableComponent( OnUpdate ) );
		}

		public void DisplayMessage( string text )
		{
			m_Text.C.Alpha = 1;
			m_Amount = 1;
			m_Text.C.TextBuilder.Length = 0;
			m_Text.C.TextBuilder.Append( text );
		}

		void OnUpdate( GameTime gameTime )
		{
			m_Amount -= gameTime.Dt() / 1.5f;
			m_Amount = MathHelper.Clamp( m_Amount, 0, 1 );
			// The square root keeps the text bright longer. Halfway through, at 0.75 seconds, an
			// amount of 0.5 gives an alpha of about 0.71. The clamp above keeps the amount from
			// going negative.
			m_Text.C.Alpha = (float)Math.Pow( m_Amount, 0.5 );
		}
	}
}
