using System;

namespace UiCommon
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>ValueConverter for converting flags enumerations to booleans.</summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class FlagsEnumToBoolConverter : ConverterBase
    {
        /// <summary>Initializes a new instance of the <see cref="FlagsEnumToBoolConverter" /> class using default Settings.</summary>
        public FlagsEnumToBoolConverter()
        {
        }


        /// <summary>Initializes a new instance of the <see cref="FlagsEnumToBoolConverter" /> class using the specified values.</summary>
        /// <param name="isReversed">A value indicating whether to reverse the logic of this converter.</param>
        public FlagsEnumToBoolConverter(bool isReversed)
        {
            this.IsReversed = isReversed;
        }


        /// <summary>Gets or sets a value indicating whether to revers the logic of this converter.</summary>
        [ConstructorArgument("isReversed")]
        public bool IsReversed { get; set; }


        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-enum input yields UnsetValue, so the binding falls back to its
            // FallbackValue instead of showing a wrong state.
            if (value == null || !value.GetType().IsEnum)
                return DependencyProperty.UnsetValue;

            // The parameter must be convertible to an integer, as a boxed enum member is; a null
            // parameter becomes 0, which never matches.
            ulong flags = System.Convert.ToUInt64(parameter);
            ulong equals = System.Convert.ToUInt64(value);
            // Any shared bit counts, so a multi-bit parameter is true when at least one bit is
            // set: value 5 with parameter 6 gives 4, so true.
            bool hasFlag = (equals & flags) != ulong.MinValue;

            // XOR with IsReversed flips the result only when reversal is on.
            return hasFlag ^ this.IsReversed;
        }


        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool state = (bool)value;

                // Only the state that means "flag set" writes the parameter back; the other state
                // sets nothing, since the bits to clear cannot be known from this value alone.
                if (state ^ this.IsReversed)
                    return parameter;
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
