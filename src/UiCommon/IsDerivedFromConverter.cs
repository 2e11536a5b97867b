namespace UiCommon
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Is derived from converter.
    /// </summary>
    /// <seealso cref="ConverterBase"/>
    public class IsDerivedFromConverter : ConverterBase
    {
        /// <summary>Initializes a new instance of the <see cref="IsDerivedFromConverter" /> class.</summary>
        public IsDerivedFromConverter()
            : base()
        {
            // Collections are checked element-wise by default.
            this.AllowCollection = true;
        }


        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null != value)
            {
                // A Type given as the binding parameter overrides the Type property.
                Type type = parameter as Type;
                if (null == type)
                {
                    // With neither a parameter type nor the Type property set, the call throws
                    // rather than returning false.
                    if (null == this.Type)
                        throw new InvalidOperationException("No type was specified.");

                    type = this.Type;
                }

                // The match is by assignability, so subclasses and interface implementations also
                // count.
                if (type.IsAssignableFrom(value.GetType()))
                    return true;

                if (this.AllowCollection)
                {
                    IEnumerable collection = value as IEnumerable;
                    if (null != collection)
                    {
                        // Every element must match and nulls fail the check, but an empty
                        // collection returns true because All is true on no items.
                        return collection.Cast<object>().All(item => null != item && type.IsAssignableFrom(item.GetType()));
                    }
                }
            }

            // A null value is always false, even when no type is configured.
            return false;
        }


        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


        /// <summary>Gets or sets the type to compare to.</summary>
        public Type Type { get; set; }


        /// <summary>Gets or sets a value indicating whether also entire collections are allowed, currently only <see cref="IEnumerable"/>.</summary>
        public bool AllowCollection { get; set; }
    }
}
