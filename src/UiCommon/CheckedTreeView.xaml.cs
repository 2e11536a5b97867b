/*
 * A tree view control that turns its check boxes' Checked and Unchecked handlers into one bubbling
 * NodeIsCheckedChanged routed event. Both handlers raise the same event with the box's
 * TreeViewElement tag as the source. Listeners therefore get the node but not the direction of the
 * change.
 */
namespace UiCommon
{
    using Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CheckedTreeView.xaml
    /// </summary>
    public partial class CheckedTreeView : UserControl
    {
        /// <summary>
        /// The event bubbles, so it can be handled on this control or on any ancestor element.
        /// </summary>
        public static readonly RoutedEvent NodeIsCheckedChangedEvent = EventManager.RegisterRoutedEvent("NodeIsCheckedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckedTreeView));

        public CheckedTreeView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Subscriptions are forwarded to the routed-event system, so handlers attached here
        /// receive the events raised by RaiseEvent below.
        /// </summary>
        public event RoutedEventHandler NodeIsCheckedChanged
        {
            add
            {
                this.AddHandler(NodeIsCheckedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(NodeIsCheckedChangedEvent, value);
            }
        }

        public void NodeChecked(object sender, RoutedEventArgs e)
        {
            // A sender that is not a check box, or whose Tag is not a TreeViewElement, is ignored
            // and no event is raised.
            if (sender is CheckBox)
            {
                var originSender = sender as CheckBox;
                if (originSender.Tag is TreeViewElement)
                {
                    var treeViewElement = originSender.Tag as TreeViewElement;
                    var newRoutedEventArgs = new RoutedEventArgs(NodeIsCheckedChangedEvent, treeViewElement);
                    this.RaiseEvent(newRoutedEventArgs);
                }
            }
        }

        public void NodeUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                var originSender = sender as CheckBox;
                if (originSender.Tag is TreeViewElement)
                {
                    var treeViewElement = originSender.Tag as TreeViewElement;
                    var newRoutedEventArgs = new RoutedEventArgs(NodeIsCheckedChangedEvent, treeViewElement);
                    this.RaiseEvent(newRoutedEventArgs);
                }
            }
        }
    }
}
