using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    public abstract class MultiConverterBase : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// As in ConverterBase: returning this lets any multi-value converter be written inline in
        /// XAML without a resource.
        /// </summary>
        public override object ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        public abstract object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture );

        /// <summary>
        /// By default ConvertBack gives null, which tells the binding not to write back, so derived
        /// converters are one-way unless they override it.
        /// </summary>
        public virtual object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
        {
            return null;
        }
    }
}
