/*
 * Creates a WPF element through its parameterless constructor. If the first attempt fails with an
 * argument error mentioning both EventToCommand and TriggerActionCollection, it retries once. Any
 * other failure is rethrown.
 */
using System;
using System.Windows;
using Common.Collections;
using RevitCommon;

namespace MainUi.GuiCommon
{
    public static class MvvmLightUtil
    {
        /// <summary>
        ///     创建 Wpf 元素实例。
        /// </summary>
        /// <typeparam name="T">Wpf 元素的类型。</typeparam>
        /// <returns>创建后的实例。</returns>
        public static T NewWpfElementEntry<T> () where T: FrameworkElement, new()
        {
            var element = default ( T );
            try
            {
                element = new T ();
            }
            catch ( Exception ex )
            {
                // When only the inner exception names the collection, the check below moves one
                // level down, so the ArgumentException is sought as the inner exception of that
                // inner exception.
                if ( ex.Message.Contains ( "System.Windows.Interactivity.TriggerActionCollection" ) == false &&
                     ex.InnerException?.Message.Contains ( "System.Windows.Interactivity.TriggerActionCollection" ) == true )
                    ex = ex.InnerException;

                if ( ex.InnerException is ArgumentException )
                {
                    var msg = ex.InnerException.Message;
                    if ( msg.Contains ( "EventToCommand" ) &&
                         msg.Contains ( "TriggerActionCollection" ) )
                    {
                        // The retry is not guarded, so a second failure propagates to the caller.
                        element = new T ();
                    }
                    else
                        throw;
                }
                else
                    throw;
            }

            // Set by either the first construction or the retry.
            return element;
        }
    }
}
