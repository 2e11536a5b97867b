/*
 * Tests whether a bound UIElement, or some visual ancestor of it, is of the type given in
 * TypeOfParent. A Convert call walks the visual tree upward through FindParent.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>Checks whether an element is in another's visual tree.</summary>
    /// <seealso cref="ConverterBase"/>
    public class IsParentConverter : ConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UIElement element = value as UIElement;

            // A value that is not a UIElement gives false. A TextBox inside a Grid with
            // TypeOfParent set to Grid gives true.
            return element is UIElement && FindParent(this.TypeOfParent, element) is UIElement;
        }


        /// <summary>
        /// Returns the nearest element assignable to type, starting with the element itself, or
        /// null. TypeOfParent has to be set, since type is dereferenced for every element checked.
        /// </summary>
        private static UIElement FindParent(Type type, UIElement element, Type stopType = null)
        {
            // The walk ends when a parent is not a UIElement, so ancestors above such a node are
            // never reached.
            for (UIElement parent = element; null != parent; parent = VisualTreeHelper.GetParent(parent) as UIElement)
            {
                if (type.IsAssignableFrom(parent.GetType()))
                    return parent;

                // When stopType matches an element that is not itself the searched type, the
                // search ends there; Convert never passes one.
                if (null != stopType && stopType.IsAssignableFrom(parent.GetType()))
                    break;
            }

            return null;
        }

        /// <summary>Gets or sets the type of parent to look for.</summary>
        public Type TypeOfParent { get; set; }
    }
}
