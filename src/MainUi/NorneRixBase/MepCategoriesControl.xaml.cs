/*
 * A WPF user control that keeps a flag-style MepCategory value in the MepCategories dependency
 * property, which defaults to RegularMep. When any of its toggle buttons is checked or unchecked,
 * MepCategoriesCheck runs. It marks the border red when none of duct, pipe, cable tray or conduit
 * is set. It then raises the bubbling MepCategoriesChanged routed event with the old and new
 * values, but only when the value differs from the one recorded at the previous check.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RevitCommon;

namespace MainUi.NorneRixBase
{
    [Obsolete("类别选择已经不限于MEP，该控件的功能不满足新的需求")]
    public partial class MepCategoriesControl : UserControl
    {
        /// <summary>
        /// The validate callback rejects any value that is not a MepCategory, so SetValue with
        /// another type throws instead of storing it.
        /// </summary>
        public static readonly DependencyProperty MepCategoriesProperty = DependencyProperty.Register(
            "MepCategories",
            typeof(MepCategory),
            typeof(MepCategoriesControl),
            new FrameworkPropertyMetadata(MepCategory.RegularMep),
            o => o is MepCategory);

        public static readonly DependencyProperty IsEmptyProperty;

        /// <summary>
        /// Holds the value seen by the last MepCategoriesCheck call. It starts at the enum's
        /// default value, so the first check raises the event unless the property still equals that
        /// default.
        /// </summary>
        private MepCategory m_preCategory;

        [Bindable(true)]
        public MepCategory MepCategories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (MepCategory) GetValue(MepCategoriesProperty);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(MepCategoriesProperty, value);
            }
        }


        public static readonly RoutedEvent MepCategoriesChangedEvent = EventManager.RegisterRoutedEvent(
            "MepCategoriesChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(MepCategoriesControl));

        public event RoutedEventHandler MepCategoriesChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { AddHandler(MepCategoriesChangedEvent, value); }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { RemoveHandler(MepCategoriesChangedEvent, value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCategoriesControl()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleButton_OnCheckedUnchecked(object sender, RoutedEventArgs e)
        {
            MepCategoriesCheck();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MepCategoriesCheck()
        {
            // With none of the four categories set, the selection counts as empty and the red
            // border flags it.
            if (!MepCategories.IsSet(MepCategory.Duct) && !MepCategories.IsSet(MepCategory.Pipe) &&
                !MepCategories.IsSet(MepCategory.CableTray) && !MepCategories.IsSet(MepCategory.Conduit))
            {
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x00));
            }
            else
            {
                // The thickness stays at 1 with a null brush, so the control's size does not
                // change when the border switches between states.
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = null;
            }

            if (m_preCategory != MepCategories)
            {
                var newEvent = new MepCategoriesChangedEventArgs(m_preCategory, MepCategories,
                    MepCategoriesChangedEvent);
                RaiseEvent(newEvent);
            }

            // This is updated after raising the event, so handlers still compare against the old
            // value and the next check compares against this one.
            m_preCategory = MepCategories;
        }

        /// <summary>
        /// Handlers receive this object as a plain RoutedEventArgs and can cast it to
        /// RoutedPropertyChangedEventArgs&lt;MepCategory&gt; to read OldValue and NewValue.
        /// </summary>
        private sealed class MepCategoriesChangedEventArgs : RoutedPropertyChangedEventArgs<MepCategory>
        {
            public MepCategoriesChangedEventArgs(MepCategory oldValue, MepCategory newValue, RoutedEvent routedEvent)
                : base(oldValue, newValue, routedEvent)
            {
            }

            /// <summary>
            /// The event is registered with RoutedEventHandler, but the base class would cast the
            /// handler to RoutedPropertyChangedEventHandler&lt;MepCategory&gt;, and that cast would
            /// fail. Invoking it as a RoutedEventHandler avoids the mismatch.
            /// </summary>
            protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
            {
                ((RoutedEventHandler) genericHandler)(genericTarget, this);
            }
        }
    }
}
