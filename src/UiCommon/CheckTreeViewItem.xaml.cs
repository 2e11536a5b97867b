/*
 * Models a tree node carrying a three-state check value, a depth, a parent link and its own child
 * list, each stored as a dependency property so it can be bound. Whenever the check value changes,
 * the property-changed callback raises a bubbling ItemCheckedChanged routed event whose arguments
 * carry the old and new values, so an ancestor element can react to changes anywhere below it.
 * ParentItem and ChildrenItems are not kept in step with each other here, so callers set both
 * sides of a link.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;


namespace UiCommon
{
    /// <summary>
    /// CheckTreeViewItem.xaml 的交互逻辑
    /// </summary>
    public partial class CheckTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// Item Depth依赖属性，记录此节点的深度
        /// </summary>
        public static readonly DependencyProperty TreeLevelProperty =
              DependencyProperty.Register(
                  "TreeLevel", typeof(int), typeof(CheckTreeViewItem));
        /// <summary>
        /// 节点是否被选中的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked", typeof(bool?), typeof(CheckTreeViewItem),
                new PropertyMetadata(false, (d, e) =>
                {
                    // WPF invokes this callback only when the effective value actually changes, so
                    // assigning the same value again raises no event.
                    CheckTreeViewItem item = (CheckTreeViewItem)d;
                    bool? oldValue = (bool?)e.OldValue;
                    bool? newValue = (bool?)e.NewValue;
                    // Handlers receive this as RoutedEventArgs and must cast to
                    // ItemCheckedChangedEventArgs to read the old and new values.
                    item.RaiseEvent(
                        new ItemCheckedChangedEventArgs(ItemCheckedChangedEvent, item, oldValue, newValue)
                    );
                }
            ));
        /// <summary>
        /// 父节点的依赖属性
        /// </summary>
        public static readonly DependencyProperty ParentItemProperty =
            DependencyProperty.Register(
                "ParentItem",
                typeof(CheckTreeViewItem),
                typeof(CheckTreeViewItem),
                new PropertyMetadata(null));
        /// <summary>
        /// 子节点的依赖属性
        /// </summary>
        public static readonly DependencyProperty ChildrenItemsProperty =
            DependencyProperty.Register(
                "ChildrenItems",
                typeof(ObservableCollection<CheckTreeViewItem>),
                typeof(CheckTreeViewItem),
                new PropertyMetadata(new ObservableCollection<CheckTreeViewItem>()));
        /// <summary>
        /// 定义一个路由事件
        /// </summary>
        public static readonly RoutedEvent ItemCheckedChangedEvent =
            EventManager.RegisterRoutedEvent("ItemCheckedChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(CheckTreeViewItem));
        /// <summary>
        /// 给普通事件添加的一个CLR的事件包装器，这样就可以象通常一样使用事件处理器了
        /// </summary>
        public event RoutedEventHandler ItemCheckedChanged
        {
            add { AddHandler(ItemCheckedChangedEvent, value); }
            remove { RemoveHandler(ItemCheckedChangedEvent, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckTreeViewItem()
        {
            // The metadata default collection is one instance shared by every item, so each item
            // gets its own here; without this, children added to one node would appear under all
            // nodes.
            SetValue(ChildrenItemsProperty, new ObservableCollection<CheckTreeViewItem>());
            
        }
        /// <summary>
        /// 树节点深度
        /// </summary>
        public int TreeLevel
        {
            // No metadata is registered for TreeLevel, so it reads 0 until set.
            get { return (int)GetValue(TreeLevelProperty); }
            set { SetValue(TreeLevelProperty, value); }
        }
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool? IsChecked
        {
            // Null is a third state besides true and false; the registered default is false.
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        /// <summary>
        /// 父节点
        /// </summary>
        public CheckTreeViewItem ParentItem
        {
            get { return (CheckTreeViewItem)GetValue(ParentItemProperty); }
            set { SetValue(ParentItemProperty, value); }
        }
        /// <summary>
        /// 子节点
        /// </summary>
        public ObservableCollection<CheckTreeViewItem> ChildrenItems
        {
            get { return (ObservableCollection<CheckTreeViewItem>)GetValue(ChildrenItemsProperty); }
            set { SetValue(ChildrenItemsProperty, value); }
        }
    }

    /// <summary>
    /// 自定义一个可以放置在路由事件数据的类
    /// </summary>
    public sealed class ItemCheckedChangedEventArgs : RoutedEventArgs
    {
        private readonly bool? oldValue;
        private readonly bool? newValue;

        /// <summary>
        /// Both values are captured once here and cannot change afterwards, so every handler along
        /// the bubbling route sees the same pair.
        /// </summary>
        public ItemCheckedChangedEventArgs(RoutedEvent evt, object source, bool? oldValue, bool? newValue)
            : base(evt, source)
        {

            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public bool? OldValue
        {
            get { return this.oldValue; }
        }

        public bool? NewValue
        {
            get { return this.newValue; }
        }
    }
}
