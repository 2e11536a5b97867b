/*
 * Keeps at most one UniqueWindow open at a time. Constructing a new one closes the current one and
 * takes its place as Current. Current is cleared when that window closes.
 */
using System;

namespace UiCommon
{
    public abstract class UniqueWindow : NaiveWindowBase
    {
        public static UniqueWindow Current { get; protected set; }

        public static void CloseAll()
        {
            Current?.Close();
            Current = null;
        }

        public Type CommandType { get; set; }

        protected UniqueWindow()
        {
            Current?.Close();
            Current = this;
            Closed += (sender, e) => Current = null;
        }
    }
}
