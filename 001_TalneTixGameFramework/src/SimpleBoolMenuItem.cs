using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A menu item that displays and allows changing of a boolean value.
   /// </summary>
   public class SimpleBoolMenuItem : SimpleMenuItem
   {
      /// <summary>
      /// The current value of the boolean.
      /// </summary>
      private bool m_Value;

      /// <summary>
      /// The label to use when the value is true. This will be displayed next to the label of the
      /// base class.
      /// </summary>
      private string m_TrueLabel = "On";
      /// <summary>
      /// Setting a label refreshes the display at once, even while the value stays the same.
      /// </summary>
      public string TrueLabel
      {
         get
         {
            return m_TrueLabel;
         }
         set
         {
            m_TrueLabel = value;
            // The refresh calls UpdateValueDisplay, which writes through m_Text, so the base
            // constructor must have run.
            UpdateValueDisplay();
         }
      }

      /// <summary>
      /// The label to use when the value is false. This will be displayed next to the label of the
      /// base class.
      /// </summary>
      private string m_FalseLabel = "Off";
      public string FalseLabel
      {
         get
         {
            return m_FalseLabel;
         }
         set
         {
            m_FalseLabel = value;
            UpdateValueDisplay();
         }
      }

      /// <summary>
      /// The action to take when the value has changed.
      /// </summary>
      public Action<bool> OnChanged;

      /// <summary>
      /// Storage for and accessors to the value set for this object.
      /// </summary>
      public bool Value
      {
         get
         {
            return m_Value;
         }
         set
         {
            // OnChanged fires only on a real change; setting the same value does nothing.
            if (m_Value != value)
            {
               m_Value = value;
               UpdateValueDisplay();
               if (OnChanged != null)
                  OnChanged.Invoke (m_Value);
            }
         }
      }

      /// <summary>
      /// The original label - or label part - for the menu, used so that the menu item can
      /// display the label plus the value.
      /// </summary>
      private string m_OriginalLabel = "";

      /// <summary>
      /// Creates a new instance of the SimpleBoolMenuItem.
      /// </summary>
      /// <param name="parent">The menu to associate with the new menu item.</param>
      /// <param name="label">The label to display for the new menu item.</param>
      public SimpleBoolMenuItem (Menu parent, string label) : base (parent, label, null)
      {
         // The base constructor wrote the plain label; this call rewrites it with the value added.
         m_OriginalLabel = label;
         UpdateValueDisplay ();
      }

      /// <summary>
      /// Toggles the value of this boolean menu item - in this case increments and decrements
      /// are the same.
      /// </summary>
      public override void Increment ()
      {
         // Toggle the setting
         Value = !Value;

         // Pass-through to base class method
         base.Increment ();
      }

      /// <summary>
      /// Toggles the value of this boolean menu item - in this case increments and decrements
      /// are the same.
      /// </summary>
      public override void Decrement ()
      {
         // Toggle the setting
         Value = !Value;

         // Pass-through to the base class
         base.Decrement ();
      }

      /// <summary>
      /// Update the menu item.
      /// </summary>
      /// <param name="gameTime">Standard game time parameter</param>
      protected override void Update (GameTime gameTime)
      {
         // Adds no behavior beyond the base update.
         base.Update (gameTime);
      }

      /// <summary>
      /// Update the textual display of the boolean value.
      /// </summary>
      private void UpdateValueDisplay ()
      {
         // Note that this code is not optimized to avoid allocations because this
         // component will rarely be changed and the action it performs is very efficient.
         m_Text.TextBuilder.Length = 0;
         // The label and the state label are joined with no separator, e.g. "Sound" and "Off" give
         // "SoundOff".
         m_Text.TextBuilder.Append (m_OriginalLabel);

         if (Value)
            m_Text.TextBuilder.Append (TrueLabel);
         else
            m_Text.TextBuilder.Append (FalseLabel);
      }
   }
}
