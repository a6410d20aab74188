using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A simple class implementing the MenuItem interface. This class can be extended to add more
   /// complex animations and other features.
   /// </summary>
   public class SimpleMenuItem : MenuItem
   {
      /// <summary>
      /// The text component used to render the label on-screen.
      /// </summary>
      protected TextComponent m_Text;

      /// <summary>
      /// The font to use to draw the menu item.
      /// </summary>
      public SpriteFont Font
      {
         get
         {
            // Every property here forwards to m_Text, which the constructor creates before any of
            // them can be used.
            return m_Text.Font;
         }
         set
         {
            m_Text.Font = value;
         }
      }

      /// <summary>
      /// The size of the font to use when rendering the menu item.
      /// </summary>
      public float FontSize
      {
         get
         {
            return m_Text.Size;
         }
         set
         {
            // Changing the size alters the item's Size, so the menu layout is recalculated.
            m_Text.Size = value;
            m_Menu.UpdateLayout ();
         }
      }

      /// <summary>
      /// The group id of the menu item.
      /// </summary>
      public int GroupId
      {
         get
         {
            return m_Text.GroupId;
         }
         set
         {
            // Forwarded to the text component without a layout update.
            m_Text.GroupId = value;
         }
      }

      /// <summary>
      /// The time for transitioning on. In seconds.
      /// </summary>
      public float TransitionOnTime = 0.3f;

      /// <summary>
      /// The time for transitioning off. In seconds.
      /// </summary>
      public float TransitionOffTime = 0.3f;

      /// <summary>
      /// The label to draw for this menu item. Setting this member will modify its current value,
      /// as retrieved using the m_Text component, but this member will return that string.
      /// </summary>
      public string Label
      {
         get
         {
            return m_Text.TextBuilder.ToString();
         }
         set
         {
            // Setting Length to zero reuses the builder's buffer rather than allocating a new one.
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append (value);
         }
      }

      /// <summary>
      /// The position of the menu item.
      /// </summary>
      public override Vector2 Position
      {
         get
         {
            // The text component's position is the only stored position for this item.
            return m_Text.Position;
         }
         set
         {
            m_Text.Position = value;
         }
      }

      /// <summary>
      /// The approximate size of the menu item.
      /// </summary>
      public override Vector2 Size
      {
         // The width of 0.5 is a fixed value; only the height follows the font size, e.g. size
         // 0.04 gives height 0.05.
         get
         {
            // This guesstimate is used assuming that the text is center-aligned since that's what
            // the menu class assumes by default right now. 
            return new Vector2 (0.5f, m_Text.Size * 1.25f);
         }
      }
      
      /// <summary>
      /// Whether the menu item is transitioning on or off.
      /// </summary>
      protected bool m_IsTransitioningOn;

      /// <summary>
      /// How far towards being "on" (1.0) or "off" (0.0) the menu item currently is.
      /// </summary>
      protected float m_TransitionPosition;

      /// <summary>
      /// Creates a new simple menu item.
      /// </summary>
      /// <param name="parent">The parent menu to create the menu in.</param>
      /// <param name="label">The label to draw for the menu option.</param>
      /// <param name="onClick">The method to call when the menu item is selected.</param>
      public SimpleMenuItem (Menu parent, string label, Action onClick) : base (parent)
      {
         // Register the menu item with the update loop
         AddComponent (new UpdateableComponent (Update));

         // Initialize a text component so that we can render the label. Set its position to
         // the first menu's position so that it does not randomly pop onto the screen
         m_Text = new TextComponent();
         // The debug font must already be loadable from the content manager when the item is
         // created.
         m_Text.Font = GetContentManager().Load <SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
         m_Text.Color = Color.White;
         m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
         m_Text.IsShadowed = true;
         // Position reads from m_Text, so this copies the text component's own default position.
         m_Text.Position = new Vector2 (Position.X, Position.Y);
         AddComponent (m_Text);

         // Store the menu label and optional event handler delegate. At the time of this comment,
         // we're using the label value to compose the text so these lines must be executed after
         // the m_Text instantiation.
         Label = label;
         // The click handler may be null, as derived value items pass.
         OnClick = onClick;

         // Update the menu layout to reflect the new item
         m_Menu.UpdateLayout();
      }

      /// <summary>
      /// Checks if the item is transitioned on.
      /// </summary>
      public override bool IsTransitionedOn()
      {
         // An item counts as on only while heading on and at least halfway there, so an item
         // fading off reports false at once.
         return m_IsTransitioningOn && m_TransitionPosition >= 0.5f;
      }

      /// <summary>
      /// Immediately hide the menu item.
      /// </summary>
      public override void Hide()
      {
         // Hide and Show jump straight to the end state, skipping the fade.
         m_Text.Visible = false;
         m_IsTransitioningOn = false;
         m_TransitionPosition = 0;
      }

      /// <summary>
      /// Immediately display the menu item.
      /// </summary>
      public override void Show()
      {
         m_Text.Visible = true;
         m_IsTransitioningOn = true;
         m_TransitionPosition = 1;
      }

      /// <summary>
      /// Transition the menu item onto the screen.
      /// </summary>
      public override void TransitionOn()
      {
         // Text is made visible first so the fade-in from the current position can be seen.
         m_Text.Visible = true;
         m_IsTransitioningOn = true;
      }

      /// <summary>
      /// Transition the menu item off the screen.
      /// </summary>
      public override void TransitionOff()
      {
         // Visibility stays true so the fade-out is drawn; the text ends fully transparent rather
         // than hidden.
         m_Text.Visible = true;
         m_IsTransitioningOn = false;
      }

      /// <summary>
      /// The method called during component updates. Update the menu item.
      /// </summary>
      protected virtual void Update (GameTime gameTime)
      {
         // The transition position moves at 1/TransitionOnTime per second, e.g. 0.1 s at 0.3 s
         // covers one third.
         float seconds = (float) gameTime.ElapsedGameTime.TotalSeconds;

         if (m_IsTransitioningOn && m_TransitionPosition < 1)
         {
            m_TransitionPosition += seconds / TransitionOnTime;
            // Clamping keeps the position within 0 to 1 even on a long frame.
            m_TransitionPosition = MathHelper.Clamp (m_TransitionPosition, 0, 1);
         }
         else if (!m_IsTransitioningOn && m_TransitionPosition > 0)
         {
            m_TransitionPosition -= seconds / TransitionOffTime;
            m_TransitionPosition = MathHelper.Clamp (m_TransitionPosition, 0, 1);
         }

         // SmoothStep eases the alpha near both ends instead of changing it linearly.
         m_Text.Alpha = MathHelper.SmoothStep (0, 1, m_TransitionPosition);
         // Selection alone sets the color, overriding the white assigned in the constructor.
         if (IsSelected)
            m_Text.Color = new Color (1f, 1f, 1f, 1f);
         else
            m_Text.Color = new Color (0.5f, 0.5f, 0.5f, 1);
      }
   }
}
