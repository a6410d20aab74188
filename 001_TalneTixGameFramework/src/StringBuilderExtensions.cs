/*
 * Appends unsigned, signed and floating-point numbers to a StringBuilder character by character
 * instead of formatting each number into a string. The full unsigned overload does the work: it
 * counts the digits, appends max(pad, digits) pad characters, then writes the digits backwards
 * over that tail. The int overload writes a minus sign and forwards the magnitude, and the float
 * overload rounds, prints the integer part through the int path, then prints the fraction as a
 * zero-padded unsigned value. The shorter overloads supply base 10, pad '0', no padding and five
 * decimal places.
 */
using System;
using System.Text;

namespace TalneTix.GameFramework
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Digits are indexed by value, so base_val must be from 2 to 16: 0 divides by zero, 1
        /// never ends the count loop, and a base above 16 indexes past this table.
        /// </summary>
        static readonly char[] ms_digits = new char[] {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
            'A', 'B', 'C', 'D', 'E', 'F'
        };
        static readonly uint ms_default_decimal_places = 5;
        static readonly char ms_default_pad_char = '0';

        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val, uint pad_amount, char pad_char, uint base_val)
        {
            uint digit_count = 0;
            {
                uint v = uint_val;
                // The do-while counts at least one digit, so zero prints "0"; 255 in base 16
                // counts 2.
                do
                {
                    v /= base_val;
                    digit_count++;
                }
                while (v > 0);
            }

            // The padding sits on the left: 42 with pad 5 appends "00000", and the digit loop
            // overwrites the last two to give "00042".
            string_builder.Append(pad_char, (int)Math.Max(pad_amount, digit_count));
            // ... and write them all in backwards for correct order.
            int index = string_builder.Length;
            for (; digit_count > 0; --digit_count)
            {
                --index;
                string_builder[index] = ms_digits[uint_val % base_val];
                uint_val /= base_val;
            }

            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val)
        {
            Concat(string_builder, uint_val, 0, ms_default_pad_char, 10);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val, uint pad_amount)
        {
            Concat(string_builder, uint_val, pad_amount, ms_default_pad_char, 10);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, uint uint_val, uint pad_amount, char pad_char)
        {
            Concat(string_builder, uint_val, pad_amount, pad_char, 10);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, int int_val, uint pad_amount, char pad_char, uint base_val)
        {
            if (int_val < 0)
            {
                string_builder.Append('-');
                // The magnitude is computed in unsigned arithmetic so that int.MinValue works:
                // (uint)-2147483648 is 2147483648, and uint.MaxValue minus that plus 1 gives
                // 2147483648 again. Padding follows the sign, so -7 with pad 3 prints "-007".
                uint uint_val = unchecked((uint)-1 - (uint)int_val + 1);
                Concat(string_builder, uint_val, pad_amount, pad_char, base_val);
            }
            else
            {
                Concat(string_builder, (uint)int_val, pad_amount, pad_char, base_val);
            }

            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, int int_val)
        {
            Concat(string_builder, int_val, 0, ms_default_pad_char, 10);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, int int_val, uint pad_amount)
        {
            Concat(string_builder, int_val, pad_amount, ms_default_pad_char, 10);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, int int_val, uint pad_amount, char pad_char)
        {
            Concat(string_builder, int_val, pad_amount, pad_char, 10);
            return string_builder;
        }

        public static StringBuilder Concat(
            this StringBuilder string_builder, float float_val,
            uint decimal_places, uint pad_amount, char pad_char)
        {
            if (decimal_places == 0)
            {
                int int_val;
                if (float_val >= 0)
                {
                    // This rounds half away from zero: 2.5 gives 3, and -2.5 gives -3.
                    int_val = (int)(float_val + 0.5f);
                }
                else
                {
                    int_val = (int)(float_val - 0.5f);
                }

                Concat(string_builder, int_val, pad_amount, pad_char, 10);
            }
            else
            {
                // Rounded to the printed places first, so 1.996 with 2 places carries into "2.00".
                double scale = Math.Pow(10, decimal_places);
                float_val = (float)(Math.Round(float_val * scale, MidpointRounding.AwayFromZero) / scale);
                int int_val = (int)float_val;
                // The int part of -0.25 is 0, which carries no sign, so the minus is written here;
                // other negatives get it from the int overload.
                if (int_val == 0 && float_val < 0)
                {
                    string_builder.Append('-');
                }
                Concat(string_builder, int_val, pad_amount, pad_char, 10);
                string_builder.Append('.');

                uint frac_digits = decimal_places;
                // Abs drops the sign that was already printed: -3.25 with 2 places prints "-3",
                // then frac 0.25 scales to 25, and adding 0.5 and truncating gives 25, printed as
                // "-3.25".
                float frac = Math.Abs(float_val - int_val);
                do
                {
                    frac *= 10;
                    --decimal_places;
                }
                while (decimal_places > 0);
                frac += 0.5f;

                // Padding to frac_digits keeps leading zeros: 1.05 with 2 places gives a frac of
                // 5, printed as "05".
                Concat(string_builder, (uint)frac, frac_digits, '0', 10);
            }

            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, float float_val)
        {
            Concat(string_builder, float_val, ms_default_decimal_places, 0, ms_default_pad_char);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, float float_val, uint decimal_places)
        {
            Concat(string_builder, float_val, decimal_places, 0, ms_default_pad_char);
            return string_builder;
        }

        public static StringBuilder Concat(this StringBuilder string_builder, float float_val, uint decimal_places, uint pad_amount)
        {
            Concat(string_builder, float_val, decimal_places, pad_amount, ms_default_pad_char);
            return string_builder;
        }
    }
}
