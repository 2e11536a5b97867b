namespace UiCommon
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>Mapping of two objects.</summary>
    public class Mapping
    {
        /// <summary> Initializes a new instance of the <see cref="Mapping"/> class.</summary>
        public Mapping()
        {
        }


        /// <summary> Initializes a new instance of the <see cref="Mapping"/> class.</summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        public Mapping(object from, object to)
        {
            this.From = from;
            this.To = to;
        }


        /// <summary>Gets or sets the value to map from.</summary>
        [ConstructorArgument("from")]
        public object From { get; set; }


        /// <summary>Gets or sets the value to map to.</summary>
        [ConstructorArgument("to")]
        public object To { get; set; }
    }


    /// <summary>Converts a certain from value to another to value based on the specified mappings.</summary>
    /// <see href="http://stackoverflow.com/questions/2377711/wpf-conditional-binding" />
    /// <see href="http://stackoverflow.com/questions/14678912/wpf-binding-case-insensitive-string-grouping" />
    [ContentProperty("Mappings")]
    [ValueConversion(typeof(object), typeof(object))]
    public class MapConverter : IValueConverter
    {
        private FallbackBehavior fallbackBehavior;
        private object fallbackValue;
        private readonly Collection<Mapping> mappings;


        /// <summary>Initializes a new instance of the <see cref="MapConverter"/> class.</summary>
        public MapConverter()
            : base()
        {
            // Readonly and created once, so markup fills this same collection through the content
            // property.
            this.mappings = new Collection<Mapping>();
        }

        /// <summary>Gets or sets the fallback behavior;</summary>
        /// <value>The fallback behavior.</value>
        public FallbackBehavior FallbackBehavior
        {
            get { return this.fallbackBehavior; }
            set { this.fallbackBehavior = value; }
        }


        /// <summary>Gets or sets the fallback value.</summary>
        public object FallbackValue
        {
            get { return this.fallbackValue; }
            set { this.fallbackValue = value; }
        }


        /// <summary>Gets the collection of mappings.</summary>
        public Collection<Mapping> Mappings
        {
            get { return this.mappings; }
        }


        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (Mapping mapping in this.Mappings)
            {
                // Mappings are tested in order with object.Equals, so the first match wins and
                // types must agree: boxed int 1 never equals string "1".
                if (object.Equals(value, mapping.From))
                {
                    var matchingValue = mapping.To;
                    // A Color mapped to a Brush target is wrapped in a new SolidColorBrush, so
                    // markup can list plain colors.
                    if (matchingValue is Color && targetType == typeof(Brush))
                    {
                        var brushColor = (Color)matchingValue;
                        matchingValue = new SolidColorBrush(brushColor);
                    }

                    return matchingValue;
                }
            }

            // ReturnUnsetValue does not throw; it returns UnsetValue so the binding uses its
            // own fallback.
            if (this.FallbackBehavior == FallbackBehavior.ReturnUnsetValue)
                return DependencyProperty.UnsetValue;

            // Unmatched values pass through unchanged, with no brush wrapping.
            if (this.FallbackBehavior == FallbackBehavior.ReturnOriginalValue)
                return value;

            // Wrapping applies to the fallback too, so a Color fallback works on Brush targets.
            if (this.FallbackValue is Color && targetType == typeof(Brush))
            {
                var brushColor = (Color)this.FallbackValue;
                return new SolidColorBrush(brushColor);
            }

            return this.FallbackValue;
        }


        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse lookup compares against To exactly, so a value that was wrapped into a brush
            // never matches its Color entry, and duplicate To values return the first From.
            foreach (Mapping mapping in this.Mappings)
            {
                if (object.Equals(value, mapping.To))
                    return mapping.From;
            }

            if (this.FallbackBehavior == FallbackBehavior.ReturnUnsetValue)
                return DependencyProperty.UnsetValue;

            if (this.FallbackBehavior == FallbackBehavior.ReturnOriginalValue)
                return value;

            // Unlike Convert, there is no Color to Brush step here.
            return this.FallbackValue;
        }
    }
}
