using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A menu item that displays and allows changing of an integer value.
   /// </summary>
   public class SimpleIntMenuItem : SimpleMenuItem
   {
      /// <summary>
      /// The current value of the integer.
      /// </summary>
      private int m_Value;
      /// <summary>
      /// OnChanged and the display refresh run only when the value really changes after snapping
      /// and clamping.
      /// </summary>
      public int Value
      {
         get
         {
            return m_Value;
         }
         set
         {
            // Setting the same value, or one that rounds and clamps to the current value, has no
            // effect.
            if (SetValueSafe (value))
            {
               UpdateValueDisplay();
               if (OnChanged != null)
                  OnChanged.Invoke (m_Value);
            }
         }
      }

      /// <summary>
      /// The lowest value the integer should be set to.
      /// </summary>
      public int MinValue;

      /// <summary>
      /// The highest value the integer should be set to.
      /// </summary>
      public int MaxValue = 100;

      /// <summary>
      /// This amount that the value should change with each Increment or Decrement call. Default
      /// is one. Also, setting the base value will round down to the nearest multiple of this value
      /// and set it to that if it isn't already a multiple of this member.
      /// </summary>
      public int ValueIncrement = 1;

      /// <summary>
      /// The action to take when the value has changed.
      /// </summary>
      public Action<int> OnChanged;

      /// <summary>
      /// The original label - or label part - for the menu, used so that the menu item can display the label plus the
      /// numeric value.
      /// </summary>
      private string m_OriginalLabel = "";

      /// <summary>
      /// Creates a new instance of the SimpleIntMenuItem.
      /// </summary>
      /// <param name="parent">The menu to associate with the new menu item.</param>
      /// <param name="label">The label for the new menu item.</param>
      public SimpleIntMenuItem(Menu parent, string label) : base (parent, label, null)
      {
         // This runs after the base constructor has already written the plain label, so the label
         // is rewritten with the value attached.
         m_OriginalLabel = label;
         UpdateValueDisplay ();
      }

      /// <summary>
      /// Increment up the integer's value.
      /// </summary>
      public override void Increment ()
      {
         // Note that if the value can't be incremented, the SetValueSafe method will
         // fail. Thus, we can safely call the increment method, just with this member
         // instead.
         Value += ValueIncrement;

         // Pass-through to base class method
         base.Increment ();
      }

      /// <summary>
      /// Decrements (down) the value of the integer.
      /// </summary>
      public override void Decrement ()
      {
         // Note that if the value can't be decremented, the SetValueSafe method will
         // fail. Thus, we can safely call the decrement method, just with this member
         // instead.
         Value -= ValueIncrement;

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
      /// Sets the value based on the given parameters, ensuring that the value is always in the
      /// range of values and that it is always a multiple of the value increment member. This
      /// method will fail silently - returning true if the value was changed and false if not.
      /// </summary>
      /// <param name="newValue">The value to set</param>
      private bool SetValueSafe (int newValue)
      {
         // A ValueIncrement of zero makes the division below throw.
         int origValue = m_Value;
         // Integer division truncates toward zero, e.g. 17 with step 5 gives 15, and -7 gives -5.
         newValue = (newValue / ValueIncrement) * ValueIncrement;
         // Clamping happens after snapping, so a MinValue or MaxValue that is not a multiple of
         // the step can still be set exactly.
         newValue = MathHelper.Clamp (newValue, MinValue, MaxValue);
         // Returning false lets the caller skip the display update and the change callback.
         if (newValue != origValue)
         {
            m_Value = newValue;
            return true;
         }
         return false;
      }

      /// <summary>
      /// Update the textual display of the integer value.
      /// </summary>
      private void UpdateValueDisplay ()
      {
         // Don't allocate.
         m_Text.TextBuilder.Length = 0;
         // The label is followed directly by the number with no separator, e.g. "Volume" and 50
         // give "Volume50".
         m_Text.TextBuilder.Append (m_OriginalLabel);

         // Append the new value
         m_Text.TextBuilder.Append (Value);
      }
   }
}
