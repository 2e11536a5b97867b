/*
 * Two sending states, Disconnected as zero (the default) or Connected.
 */
using System;

namespace Shared.Progress
{
    public enum SendingState
    {
        Disconnected,
        Connected,
    }
}
