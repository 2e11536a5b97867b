/*
 * Carries the registration state that OpeningUpdater reports through RegisterChanged: true after
 * Register, and false after Unregister removes a registered updater.
 */
using System;
using System.Runtime.CompilerServices;
// ReSharper disable InconsistentNaming

namespace Detection
{
    /// <summary>
    /// 更新器注册变化的事件参数。
    /// </summary>
    public class UpdaterEventArgs : EventArgs
    {
        /// <summary>
        /// 更新器是否已注册。
        /// </summary>
        private readonly bool isRegistered;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdaterEventArgs(bool isRegistered)
        {
            // The value is fixed at construction, and handlers can only read it.
            this.isRegistered = isRegistered;
        }

        /// <summary>
        /// 更新器是否已注册。
        /// </summary>
        public bool IsRegistered
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => isRegistered;
        }
    }
}
