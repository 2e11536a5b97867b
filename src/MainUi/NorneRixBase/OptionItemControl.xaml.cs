/*
 * Code-behind for an option-row control that loads its markup through InitializeComponent and
 * declares four dependency properties: Header, Unit, EditableFlags and ItemsSource. Nothing in
 * this class reacts to their changes, and the type is marked obsolete.
 */
using System.ComponentModel;
using System.Windows;
using System.Collections;
using MainUi.NorneRixBase;
using System.Collections.Generic;

namespace MainUi.NorneRixBase
{
    /// <summary>
    /// 选项项 控件
    /// </summary>
    [System.Obsolete]
    public partial class OptionItemControl
    {
        public OptionItemControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Header and Unit default to an empty string rather than null, so text bound to them shows
        /// nothing until they are set.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(OptionItemControl), new PropertyMetadata(string.Empty));
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(string), typeof(OptionItemControl), new PropertyMetadata(string.Empty));
        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }


        /// <summary>
        /// Defaults to EnumEditable. The registered change callback is empty, so changing the flags
        /// only has an effect through whatever binds to this property.
        /// </summary>
        public static readonly DependencyProperty EditableFlagsProperty =
            DependencyProperty.Register(nameof(EditableFlags), typeof(OptionItemControlEditableFlags), typeof(OptionItemControl), new PropertyMetadata(OptionItemControlEditableFlags.EnumEditable, EditableFlags_changed));

        private static void EditableFlags_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        public OptionItemControlEditableFlags EditableFlags
        {
            get => (OptionItemControlEditableFlags)GetValue(EditableFlagsProperty);
            set => SetValue(EditableFlagsProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty =
          DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(OptionItemControl), new PropertyMetadata(null, ItemsSource_Changed));

        private static void ItemsSource_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Bindable(true)]
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            // Assigning null clears the local value instead of storing null, so the property falls
            // back to its metadata default of null and any lower-precedence value, such as a style
            // setter, applies again.
            set
            {
                if (value == null)
                {
                    ClearValue(ItemsSourceProperty);
                }
                else
                {
                    SetValue(ItemsSourceProperty, value);
                }
            }
        }
    }
}
