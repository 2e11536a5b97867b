/*
 * Markup extension that turns an enum type into an array of value and display-text pairs for use
 * as an ItemsSource. The constructor passes the type through the private EnumType setter, which
 * unwraps a nullable enum and rejects non-enum types. ProvideValue then builds one
 * EnumerationMember per value, taking its text from a DescriptionAttribute on the matching field,
 * or else from the value's name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using Common;
using Binding = System.Windows.Data.Binding;
namespace UiCommon
{
	/// <summary>
	/// 枚举扩展.
	/// 帮助在XAML文件里实现枚举显示,例如：
	/// ItemsSource="{Binding Source={shellUiCommon:EnumerationExtension {x:Type shellSetting:AddressPointType}}}"
	/// </summary>
	public class EnumerationExtension : MarkupExtension
	{
		/// <summary>
		/// Once the constructor has run, this holds the unwrapped enum type and never a
		/// Nullable&lt;T&gt;.
		/// </summary>
		private Type enumType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnumerationExtension ( Type enumType )
		{
			enumType.AssertNotNull ( "enumType" );
			this.EnumType = enumType;
		}

		public Type EnumType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.enumType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				if ( this.enumType == value )
				{
					return;
				}
				// typeof(MyEnum?) becomes MyEnum, so nullable enum properties can be passed
				// directly; a non-enum such as int or int? throws.
				var enumType = Nullable.GetUnderlyingType ( value ) ?? value;
				if ( enumType.IsEnum == false )
				{
					throw new ArgumentException ( "Type must be an Enum." );
				}
				this.enumType = enumType;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object ProvideValue ( IServiceProvider serviceProvider )
		{
			// Enum.GetValues returns one entry per declared member, aliases included.
			var enumValues = Enum.GetValues ( this.EnumType );

			return ( from object enumValue in enumValues
					 select new EnumerationMember ()
					 {
						 Value = enumValue,
						 Description = this.GetDescription ( enumValue ),
					 } ).ToArray ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetDescription ( object enumValue )
		{
			// The field is looked up by the value's name, so aliases sharing a number resolve to
			// the same field and show the same text.
			var descriptionAttribute = this.EnumType
				.GetField ( enumValue.ToString () )
				.GetCustomAttributes ( typeof ( DescriptionAttribute ), false )
				.FirstOrDefault () as DescriptionAttribute;

			return descriptionAttribute == null
				? enumValue.ToString ()
				: descriptionAttribute.Description;
		}

		public class EnumerationMember
		{
			private string description;
			private object value;

			public string Description
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.description;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.description = value;
				}
			}

			public object Value
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.value;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.value = value;
				}
			}
		}
	}
}
