using System;

namespace UiCommon
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Common;

    /// <summary>Converter changing the format of a string.</summary>
    /// <example>
    /// <code>&lt;TextBlock Text="{Binding Path='.', Converter={c:Format {}{0:###.#}}" /&gt;</code>
    /// </example>
    /// <example>
    /// <code>&lt;TextBlock.Text&gt;
    /// &lt;MultiBinding Converter="{c:Format
    /// My name is {1} and I am {0} years old}"&gt;
    ///     &lt;Binding Path="Age" /&gt;
    ///     &lt;Binding Path="Name" /&gt;
    /// &lt;/MultiBinding&gt;
    /// </code>
    /// </example>
    /// <see href="http://www.codeproject.com/Articles/163866/A-Smart-Formatting-Converter-for-XAML-Bindings" />
    /// <seealso cref="ConverterBase"/>
    /// <seealso cref="IMultiValueConverter"/>
    [ContentProperty("FormatString")]
    [ValueConversion(typeof(object), typeof(string))]
    public class FormatConverter : ConverterBase, IMultiValueConverter
    {
        private string formatString;

        /// <summary>Initializes a new instance of the <see cref="FormatConverter"/> class.</summary>
        public FormatConverter()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="FormatConverter"/> class.</summary>
        /// <param name="formatString">The format string to use.</param>
        public FormatConverter(string formatString)
        {
            this.FormatString = formatString;
        }

        /// <summary>Gets or sets the format string to use.</summary>
        /// <value>The format string.</value>
        [ConstructorArgument("formatString")]
        public string FormatString
        {
            get { return this.formatString; }
            set { this.formatString = value; }
        }

        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null FormatString fails here rather than inside string.Format.
            this.FormatString.AssertNotNull("FormatString");

            // The value fills placeholder {0}; placeholders above {0} throw a FormatException
            // because only one argument is given.
            return string.Format(culture, this.FormatString, value);
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ChangeType needs a target type, so a null targetType is rejected before the try.
            targetType.AssertNotNull("targetType");

            // Text that does not parse into the target type must not throw into the binding
            // engine, so any failure becomes UnsetValue.
            try
            {
                return System.Convert.ChangeType(value, targetType, culture);
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>Performs the conversion.</summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            this.FormatString.AssertNotNull("FormatString");

            // The values array spreads across placeholders by position, so {1} takes the second
            // binding: Age 30 and Name "Ann" fill "{1} is {0}" as "Ann is 30".
            return string.Format(culture, this.FormatString, values);
        }

        /// <summary>Performs the back conversion.</summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // cannot convert back
            return null;
        }
    }
}
