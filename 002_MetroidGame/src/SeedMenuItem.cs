/*
 * Menu item holding an optional integer seed, shown as the label followed by the number or by "?"
 * when there is none. Every assignment to Value goes through SetValueSafe. The text is refreshed
 * and OnChanged is called only when the stored value actually changes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class SeedMenuItem : SimpleMenuItem
    {
        public int? Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (SetValueSafe(value))
                {
                    UpdateValueDisplay();
                    if (OnChanged != null)
                    {
                        OnChanged(m_Value);
                    }

                }
            }
        }

        private int? m_Value = null;
        public int MinValue = 0;
        public int MaxValue = 100;
        public int ValueIncrement = 1;
        private string m_OriginalLabel = "";

        public Action<int?> OnChanged = null;


        public SeedMenuItem(Menu parent, string label): base(parent, label, null)
        {
            m_OriginalLabel = label;
            UpdateValueDisplay();
        }

        public override void Increment()
        {
            if ( Value == null )
            {
                // Incrementing from no value starts at 0 rather than adding to null.
                Value = 0;
            }
            else
            {
                Value += ValueIncrement;
            }
            base.Increment();
        }

        public override void Decrement()
        {
            // A null Value stays null here. With the default settings, decrementing from 0 gives
            // -1, which SetValueSafe turns back into null.
            Value -= ValueIncrement;
            base.Decrement();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        private bool SetValueSafe(int? newValue)
        {
            int? oldValue = m_Value;

            // -1 is treated as "no value" before clamping, so it never becomes MinValue.
            if ( newValue == -1 || newValue == null)
            {
                newValue = null;
            }
            else
            {

                // Integer division rounds toward zero to a multiple of the increment, and the
                // result is then clamped. For example, with increment 5, 13 becomes 10 and 120
                // becomes 100.
                newValue = (newValue / ValueIncrement) * ValueIncrement;
                newValue = (int)MathHelper.Clamp(
                    (float)newValue, MinValue, MaxValue);
            }
            // An unchanged result returns false, so the display is not redrawn and no event fires.
            if ( newValue != oldValue )
            {
                m_Value = newValue;
                return true;
            }

            return false;
        }

        private void UpdateValueDisplay()
        {
            // The existing builder is cleared and refilled rather than replaced.
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append(m_OriginalLabel);
            if (Value != null)
            {
                m_Text.TextBuilder.Concat((int)Value);
            }
            else 
            {
                m_Text.TextBuilder.Append("?");
            }
        }
    }
}
