/*
 * Interactivity trigger that runs its actions when a chosen routed event reaches an element, so
 * XAML can hook actions to routed events. On attach it finds a FrameworkElement, either directly
 * or through a Behavior it sits on, and adds a handler that passes each event to OnEvent.
 */
#region

using System;
using System.Windows;
using System.Windows.Interactivity;

#endregion

namespace MainUi.GuiCommon
{
    public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
    {
        public RoutedEvent RoutedEvent { get; set; }

        protected override void OnAttached()
        {
            // When attached to a Behavior, that Behavior's own associated element is used instead;
            // if neither path gives a FrameworkElement, attaching throws.
            var behavior = AssociatedObject as Behavior;
            var associatedElement = AssociatedObject as FrameworkElement;

            if (behavior != null)
            {
                associatedElement = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
            }

            if (associatedElement == null)
            {
                throw new ArgumentException("RoutedEventTrigger.AssociatedObject is not FrameworkElement.");
            }

            // With RoutedEvent unset no handler is added, so the trigger never fires.
            if (RoutedEvent != null)
            {
                associatedElement.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
            }
        }

        void OnRoutedEvent(object sender, RoutedEventArgs args)
        {
            OnEvent(args);
        }

        protected override string GetEventName()
        {
            return RoutedEvent.Name;
        }
    }
}
