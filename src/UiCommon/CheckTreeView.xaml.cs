/*
 * Turns check and uncheck clicks on check boxes inside the tree into one bubbling
 * NodeIsCheckedChanged routed event raised from the tree itself. NodeChecked and NodeUnchecked
 * take a CheckBox sender, matching the signature of its Checked and Unchecked events. Both raise
 * the same event, so listeners must read the box's state themselves to learn which way it changed.
 * The event's source is the box's TreeViewElement tag rather than the box.
 */
using System.Windows;
using System.Windows.Controls;
using Common;

namespace UiCommon
{
    /// <summary>
    /// CheckTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckTreeView : TreeView
    {
    
        public CheckTreeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 这是一个路由事件的声明
        /// </summary>
        public static readonly RoutedEvent NodeIsCheckedChangedEvent =
            EventManager.RegisterRoutedEvent("NodeIsCheckedChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(CheckedTreeView));
        /// <summary>
        /// 给普通事件添加的一个CLR的事件包装器，这样就可以象通常一样使用事件处理器了
        /// </summary>
        public event RoutedEventHandler NodeIsCheckedChanged
        {
            add { AddHandler(NodeIsCheckedChangedEvent, value); }
            remove { RemoveHandler(NodeIsCheckedChangedEvent, value); }
        }

        /// <summary>
        /// Senders that are not a CheckBox, or whose Tag is not a TreeViewElement, are ignored and
        /// raise nothing.
        /// </summary>
        public void NodeChecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox z = sender as CheckBox;
                if(z.Tag is TreeViewElement)
                {
                    TreeViewElement mytag = z.Tag as TreeViewElement;
                    // Raising through the tree makes the event start bubbling at the tree, not at
                    // the check box.
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(CheckTreeView.NodeIsCheckedChangedEvent, mytag);
                    RaiseEvent(newEventArgs);
                }
            }
        }
        public void NodeUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox z = sender as CheckBox;
                if (z.Tag is TreeViewElement)
                {
                    TreeViewElement mytag = z.Tag as TreeViewElement;
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(CheckTreeView.NodeIsCheckedChangedEvent, mytag);
                    RaiseEvent(newEventArgs);
                }
            }
        }
    }
}
