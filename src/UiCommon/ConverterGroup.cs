/*
 * Chains several value converters into one, feeding each converter's output to the next in list
 * order for Convert and in reverse order for ConvertBack. To give each inner converter a
 * meaningful targetType, the group records every converter's ValueConversion attribute as the
 * converter enters Converters, and reads the neighbouring converter's source or target type from
 * that record. Registration happens in the collection-changed handler, so the record follows the
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    /// <summary>
    /// ContentProperty lets XAML list child converters directly inside the group element, which
    /// fills Converters.
    /// </summary>
    [ContentProperty( "Converters" )]
    [ValueConversion( typeof( object ), typeof( object ) )]
    public class ConverterGroup : IValueConverter
    {
        private readonly ObservableCollection<IValueConverter> converters;
        /// <summary>
        /// Keyed by converter instance, with one entry per item in converters; OnCollectionChanged
        /// keeps it in step and GetTargetType reads it.
        /// </summary>
        private readonly Dictionary<IValueConverter, ValueConversionAttribute> valueConversionDictionary;

        public ConverterGroup()
        {
            this.converters = new ObservableCollection<IValueConverter>();
            this.valueConversionDictionary = new Dictionary<IValueConverter, ValueConversionAttribute>();
            // Subscribing here means every later add, remove, replace or reset goes through
            // OnCollectionChanged.
            this.converters.CollectionChanged += this.OnCollectionChanged;
        }

        public ObservableCollection<IValueConverter> Converters
        {
            get
            {
                return this.converters;
            }
        }

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var result = value;
            for( var index = 0; index < this.Converters.Count; index++ )
            {
                var converter = this.Converters[index];
                var convertTargetType = this.GetTargetType( index, targetType, true );
                result = converter.Convert( result, convertTargetType, parameter, culture );
                // A Binding.DoNothing result from any step stops the chain and is returned as it
                // is, so later converters never see it.
                if( result == Binding.DoNothing )
                {
                    break;
                }
            }

            return result;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var result = value;
            for( var index = this.Converters.Count - 1; index > -1; index-- )
            {
                var converter = this.Converters[index];
                var convertTargetType = this.GetTargetType( index, targetType, false );
                result = converter.ConvertBack( result, convertTargetType, parameter, culture );
                if( result == Binding.DoNothing )
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// For example, Convert with [BoolInvertConverter, BoolToVisibilityConverter] gives step 0
        /// bool, the SourceType of the next converter, while step 1, being last, gets the binding's
        /// own target type. For ConvertBack the neighbour is the previous converter, and its
        /// TargetType is used instead.
        /// </summary>
        protected virtual Type GetTargetType( int converterIndex, Type finalTargetType, bool convert )
        {
            IValueConverter nextConverter = null;
            if( convert )
            {
                if( converterIndex < this.Converters.Count - 1 )
                {
                    nextConverter = this.Converters[converterIndex + 1];
                    if( nextConverter == null )
                    {
                        throw new InvalidOperationException( "The Converters collection of the ValueConverterGroup contains a null reference at index: " + ( converterIndex + 1 ).ToString() );
                    }
                }
            }
            else if( converterIndex > 0 )
            {
                nextConverter = this.Converters[converterIndex - 1];
                if( nextConverter == null )
                {
                    throw new InvalidOperationException( "The Converters collection of the ValueConverterGroup contains a null reference at index: " + ( converterIndex - 1 ).ToString() );
                }
            }

            if( nextConverter != null )
            {
                var attrib = this.valueConversionDictionary[nextConverter];
                if( convert )
                {
                    return attrib.SourceType;
                }

                return attrib.TargetType;
            }

            return finalTargetType;
        }

        private void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            System.Collections.IList items = null;
            if( e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace )
            {
                items = e.NewItems;
            }
            else if( e.Action == NotifyCollectionChangedAction.Remove )
            {
                foreach( IValueConverter converter in e.OldItems )
                {
                    this.valueConversionDictionary.Remove( converter );
                }
            }
            else if( e.Action == NotifyCollectionChangedAction.Reset )
            {
                this.valueConversionDictionary.Clear();
                // A Reset does not report the old items, so the record is rebuilt from the whole
                // current collection.
                items = this.Converters;
            }

            // A Move leaves items null, since membership is unchanged.
            if( items != null && items.Count > 0 )
            {
                foreach( IValueConverter converter in items )
                {
                    var attribs = converter.GetType().GetCustomAttributes( typeof( ValueConversionAttribute ), false );
                    // The lookup ignores inherited attributes, so each converter class needs
                    // exactly one ValueConversion attribute of its own; a class with several, or
                    // none, is rejected.
                    if( attribs.Length != 1 )
                    {
                        throw new InvalidOperationException( "All value converters added to a ValueConverterGroup must be decorated with the ValueConversionAttribute attribute exactly once." );
                    }

                    // Dictionary.Add throws if the same converter instance is already registered,
                    // so one instance cannot appear twice in the group.
                    this.valueConversionDictionary.Add( converter, attribs[0] as ValueConversionAttribute );
                }
            }
        }
    }
}
