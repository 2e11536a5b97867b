/*
 * Serves as the common base for the converters. Each converter is also a markup extension that
 * returns itself, so XAML can use it inline without declaring a resource, and ConvertBack defaults
 * to UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    public abstract class ConverterBase : MarkupExtension, IValueConverter
    {
        public override object ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        public abstract object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture );

        public virtual object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
