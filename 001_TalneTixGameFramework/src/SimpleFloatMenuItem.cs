/*
 * A menu item that holds a float moved in steps of ValueIncrement and shows it after its label as
 * a whole percentage. Increment and Decrement go through Value. Its setter snaps the value to the
 * step and clamps it to the range. Only when the value actually changes does it redraw the text
 * and invoke OnChanged.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Slider UI element
    /// </summary>
    public class SimpleFloatMenuItem: SimpleMenuItem
    {
        /// <summary>
        /// The value
        /// </summary>
        private float m_Value = 0;

        /// <summary>
        /// This is the label as given to the constructor; the displayed text is rebuilt from it on
        /// every change.
        /// </summary>
        private string m_OriginalLabel = "";
        
        /// <summary>
        /// Delegate to handle changes in value for things like setting the master gain
        /// </summary>
        public Action<float> OnChanged;
        public float Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Nothing is redrawn or reported when snapping and clamping leave the value
                // unchanged, for example when incrementing at MaxValue.
                if (SetValueSafe(value))
                {
                    UpdateValueDisplay();
                    if (OnChanged != null)
                        OnChanged.Invoke(m_Value);
                }
            }
        }
        /// <summary>
        /// Lowest float value
        /// </summary>
        public float MinValue = 0;
        /// <summary>
        /// Highest float value
        /// </summary>
        public float MaxValue = 1;
        /// <summary>
        /// Float values will be evenly spaced out by this amount
        /// </summary>
        public float ValueIncrement = .1f;

        public SimpleFloatMenuItem(Menu parent, string label)
            : base(parent, label, null)
        {
            m_OriginalLabel = label;
            // Shows the starting value of 0 as "0%" after the label.
            UpdateValueDisplay();

        }

        public override void Increment()
        {
            // Each step is relative to the current value, and the base call runs after the value
            // has changed.
            Value += ValueIncrement;
            base.Increment();
        }

        public override void Decrement()
        {
            Value -= ValueIncrement;
            base.Decrement();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #region Helpers
        private bool SetValueSafe(float newValue)
        {
            float prevVal = m_Value;
            // The value is snapped to the nearest multiple of the step before clamping: with a
            // step of 0.1, 0.34 becomes 0.3. Because clamping comes second, bounds that are not
            // multiples of the step still apply exactly.
            newValue = (float)Math.Round(newValue / ValueIncrement) * ValueIncrement;
            newValue = MathHelper.Clamp(newValue, MinValue, MaxValue);

            if (newValue != prevVal)
            {
                m_Value = newValue;
                return true;
            }
            return false;
        }

        private void UpdateValueDisplay()
        {
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append(m_OriginalLabel);
            // With a value of 0.3 this appends 30 and then "%", directly after the label with no
            // space between them.
            int valueAsInt = (int)Math.Round(Value * 100);
            m_Text.TextBuilder.Append(valueAsInt);
            m_Text.TextBuilder.Append("%");
        }
        #endregion

    }
}
