/*
 * Runs an action once after a delay on the dispatcher of the calling thread. A DispatcherTimer is
 * started, and its first tick stops the timer before invoking the action, so the action never
 * repeats.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Common
{
  public static class InvokeUtils
  {
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void InvokeDelay( int milliseconds, Action action )
    {
      action.AssertNotNull(nameof (action));
      DispatcherTimer dispatcherTimer = new DispatcherTimer();
      dispatcherTimer.Interval = TimeSpan.FromMilliseconds( milliseconds );
      dispatcherTimer.Tick += ( sender, e ) =>
      {
        DispatcherTimer timer = sender as DispatcherTimer;
        timer.Stop();
        action();
      };
      dispatcherTimer.Start();
    }
  }
}
