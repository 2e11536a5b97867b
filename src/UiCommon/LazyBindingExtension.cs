using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    /// <summary>
    /// 延迟绑定。
    /// 在当前元素可见前，不会尝试绑定。
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class LazyBindingExtension : MarkupExtension
	{
        /// <summary>
        /// Set only when markup gives an element and a dependency property; the visibility handler
        /// later binds that same pair.
        /// </summary>
        private FrameworkElement targetObject;
        private DependencyProperty targetProperty;

		public LazyBindingExtension()
		{
		}

		/// <summary>
		/// The path string becomes a PropertyPath; CreateBinding reads Path.Path, so an instance
		/// made without a path throws there.
		/// </summary>
		public LazyBindingExtension(string path) : this()
		{
			Path = new PropertyPath(path);
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			var provideValueTarget =
				serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

			// Without a value-target service there is nothing to attach to, so the property is
			// left with null.
			if (provideValueTarget is null)
			{
				return null;
			}

			targetObject = provideValueTarget.TargetObject as FrameworkElement;
			targetProperty = provideValueTarget.TargetProperty as DependencyProperty;

			// For an element target the binding is deferred: the property's default value is
			// returned now and the real binding is set on the first visibility change.
			if (!(targetObject is null) && !(targetProperty is null))
			{
                targetObject.IsVisibleChanged += TargetObject_IsVisibleChanged;
                return targetProperty.GetMetadata(targetObject).DefaultValue;
			}
			else
            {
                // Non-element targets, such as a template or a setter, get an ordinary binding at
                // once, so markup there still works.
                var binding = CreateBinding();
                return binding.ProvideValue(serviceProvider);
            }
		}

        /// <summary>
        /// This runs on every visibility change, hiding as well as showing, and each time it
        /// replaces the binding with a fresh one; the handler is never removed.
        /// </summary>
        private void TargetObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var binding = CreateBinding();
            BindingOperations.SetBinding(targetObject, targetProperty, binding);
        }

		private Binding CreateBinding()
		{
			var binding = new Binding(Path.Path);

			// Source, RelativeSource and ElementName are copied only when given, so an unset one
			// does not override the binding's default resolution.
			if (!(Source is null))
			{
				binding.Source = Source;
			}

			if (!(RelativeSource is null))
			{
				binding.RelativeSource = RelativeSource;
			}

			if (!(ElementName is null))
			{
				binding.ElementName = ElementName;
			}

			// Converter and parameter are always copied; null here simply means no conversion.
			binding.Converter = Converter;
			binding.ConverterParameter = ConverterParameter;

			return binding;
		}

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public object Source { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        public PropertyPath Path { get; set; }

        /// <summary>
        /// Gets or sets the relative source.
        /// </summary>
        /// <value>The relative source.</value>
        public RelativeSource RelativeSource { get; set; }

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        /// <value>The name of the element.</value>
        public string ElementName { get; set; }

        /// <summary>
        /// Gets or sets the converter.
        /// </summary>
        /// <value>The converter.</value>
        public IValueConverter Converter { get; set; }

        /// <summary>
        /// Gets or sets the converter parameter.
        /// </summary>
        /// <value>The converter parameter.</value>
        public object ConverterParameter { get; set; }
    }
}
